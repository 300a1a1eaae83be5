// Stands in for WCF's EndpointAddress and EndpointNotFoundException: the served WCF packages lack
// the peer channel they go with. Only the port of a net.p2p address is used; every peer is on
// 127.0.0.1.
using System;

namespace System.ServiceModel
{
    /// <summary>
    /// The address of a service, such as "net.p2p://host:port/Service".
    /// </summary>
    public class EndpointAddress
    {
        /// <summary>
        /// The address as a URI.
        /// </summary>
        public Uri Uri { get; private set; }

        /// <summary>
        /// Parses the address.
        /// </summary>
        public EndpointAddress(string uri)
        {
            Uri = new Uri(uri);
        }
    }

    /// <summary>
    /// Nothing listens at the address a call went to.
    /// </summary>
    public class EndpointNotFoundException : Exception
    {
        /// <summary>
        /// Makes the exception with its cause.
        /// </summary>
        public EndpointNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
