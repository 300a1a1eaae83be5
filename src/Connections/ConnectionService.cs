using System;
using System.Linq;

using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ProjectSandGame.Connections
{
    /// <summary>
    /// this class represents the connection service used for P2P connection
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ConnectionService : IConnectionService
    {
        /// <summary>
        /// the context
        /// </summary>
        private OperationContext context;
        /// <summary>
        /// the incoming message properties
        /// </summary>
        private MessageProperties prop;
        /// <summary>
        /// the remote endpoint
        /// </summary>
        private RemoteEndpointMessageProperty endpoint;

        /// <summary>
        /// Gets or sets the message received event handler.
        /// </summary>
        /// <value>
        /// The message received events.
        /// </value>
        public MessageReceivedEventHandler MessageReceivedEvents { get; set; }
        /// <summary>
        /// Gets or sets the client received event handler.
        /// </summary>
        /// <value>
        /// The client received event handler.
        /// </value>
        public ClientReceivedEventHandler ClientReceivedEventHandler { get; set; }
        /// <summary>
        /// Gets or sets the confirmation received event handler.
        /// </summary>
        /// <value>
        /// The confirmation received event handler.
        /// </value>
        public ConfirmationReceivedEventHandler ConfirmationReceivedEventHandler { get; set; }

        /// <summary>
        /// Sends a message to this instance.
        /// </summary>
        /// <param name="message">The message.</param>
        public void SendMessage(string message)
        {
            // The service runs as one shared instance (InstanceContextMode.Single), so these
            // fields hold whatever the latest call stored. The sender's address is copied into a
            // local before any handler runs.
            context = OperationContext.Current;
            prop = context.IncomingMessageProperties;
            // The address comes from the transport, so it is the sender's IP as the connection
            // sees it, not a value the caller put into the message.
            endpoint = prop[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            string ip = endpoint.Address;

            // With no subscriber the message is dropped without notice.
            if (MessageReceivedEvents != null)
                MessageReceivedEvents(new StringMessageEventArgs(ip, message));
        }
        /// <summary>
        /// Hellos the can I join.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="endpointAddress">The endpoint address.</param>
        public void HelloCanIJoin(string username, string endpointAddress)
        {
            context = OperationContext.Current;
            prop = context.IncomingMessageProperties;
            endpoint = prop[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            // Two addresses are passed on here: ip is what the transport reports, while
            // endpointAddress is whatever the joining peer sent.
            string ip = endpoint.Address;

            if (ClientReceivedEventHandler != null)
                ClientReceivedEventHandler(new ClientEventArgs(ip, Client.CreateNew(username, endpointAddress)));
        }
        /// <summary>
        /// Confirmations the specified granted.
        /// </summary>
        /// <param name="granted">if set to <c>true</c> [granted].</param>
        public void Confirmation(bool granted)
        {
            context = OperationContext.Current;
            prop = context.IncomingMessageProperties;
            endpoint = prop[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            string ip = endpoint.Address;

            // As with the other operations, the reply is lost when no handler is attached.
            if (ConfirmationReceivedEventHandler != null)
                ConfirmationReceivedEventHandler(new ConfirmationEventArgs(ip, granted));
        }
    }

    /// <summary>
    /// this class represents EventArgs with the remote ip address and a string message
    /// </summary>
    public class StringMessageEventArgs : EventArgs
    {
        /// <summary>
        /// the message
        /// </summary>
        public readonly string Message;
        /// <summary>
        /// the IP
        /// </summary>
        public readonly string ip;
        /// <summary>
        /// Gets an empty instance.
        /// </summary>
        /// <value>
        /// The empty.
        /// </value>
        public static new StringMessageEventArgs Empty
        {
            // Each read builds a new instance. The "new" modifier hides EventArgs.Empty, which has
            // type EventArgs rather than this class.
            get { return new StringMessageEventArgs(string.Empty, string.Empty); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringMessageEventArgs"/> class.
        /// </summary>
        /// <param name="ip">The ip.</param>
        /// <param name="message">The message.</param>
        public StringMessageEventArgs(string ip, string message)
        {
            this.ip = ip;
            this.Message = message;
        }
    }
}
