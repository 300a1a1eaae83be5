// Stands in for WCF's System.ServiceModel.Channels.MessageProperties and
// RemoteEndpointMessageProperty: the served WCF packages lack the server side that fills them. The
// stand-in ServiceHost puts the caller's address into every call's properties.
using System;
using System.Collections.Generic;

namespace System.ServiceModel.Channels
{
    /// <summary>
    /// Named facts about a message.
    /// </summary>
    public class MessageProperties : Dictionary<string, object>
    {
    }

    /// <summary>
    /// The address and port a call came from.
    /// </summary>
    public class RemoteEndpointMessageProperty
    {
        /// <summary>
        /// The key of this property in MessageProperties.
        /// </summary>
        public static readonly string Name = "System.ServiceModel.Channels.RemoteEndpointMessageProperty";

        /// <summary>
        /// The caller's IP address.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// The caller's port.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Makes the property.
        /// </summary>
        public RemoteEndpointMessageProperty(string address, int port)
        {
            Address = address;
            Port = port;
        }
    }
}
