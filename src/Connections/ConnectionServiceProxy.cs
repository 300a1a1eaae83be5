/*
 * Wraps a peer-channel client for sending messages to one peer. The constructor builds a
 * NetPeerTcpBinding with security mode None, creates an IConnectionServiceProxy channel at the
 * given address and opens it, so every method below sends over an already opened channel. Each
 * public method forwards one call and turns only EndpointNotFoundException into a returned string.
 * Callers check for an empty result instead of catching; any other exception still reaches them.
 */
using System;
using System.ServiceModel;

namespace ProjectSandGame.Connections
{
    /// <summary>
    /// Create a proxy each time you need to send a message to a peer.
    /// </summary>
    public class ConnectionServiceProxy
    {
        private IConnectionServiceProxy proxy;

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectionServiceProxy(string EndpointAddress)
        {
            NetPeerTcpBinding binding = new NetPeerTcpBinding();
            binding.Security.Mode =  SecurityMode.None;
            binding.Security.Transport.CredentialType = PeerTransportCredentialType.Password;
            EndpointAddress ea = new EndpointAddress(EndpointAddress);
            // The channel is opened at construction, so an address that cannot be opened fails
            // here rather than on the first message.
            proxy = ChannelFactory<IConnectionServiceProxy>.CreateChannel(binding, ea);
            ((ICommunicationObject)proxy).Open();
        }
        #endregion

        #region ConnectionServiceProxy methods

        public string SendMessageAndGetError(string message)
        {
            try
            {
                proxy.SendMessage(message);
                return String.Empty;
            }
            catch (EndpointNotFoundException e)
            {
                // e.ToString() returns the exception type, message and stack trace, so the result
                // is non-empty whenever the peer could not be found.
                return e.ToString();
            }
        }

        public string HelloCanIJoin(string username, string endpointAddress)
        {
            try
            {
                proxy.HelloCanIJoin(username, endpointAddress);
                return String.Empty;
            }
            catch (EndpointNotFoundException e)
            {
                return e.ToString();
            }
        }

        public string Confirmation(bool granted)
        {
            try
            {
                proxy.Confirmation(granted);
                return String.Empty;
            }
            catch (EndpointNotFoundException e)
            {
                return e.ToString();
            }
        }

        #endregion
    }
}
