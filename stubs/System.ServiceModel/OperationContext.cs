// Stands in for WCF's OperationContext and ICommunicationObject: the served WCF packages lack the
// server side. The stand-in ServiceHost sets OperationContext.Current on the thread that runs a call.
using System;
using System.ServiceModel.Channels;

namespace System.ServiceModel
{
    /// <summary>
    /// The call being served on this thread.
    /// </summary>
    public class OperationContext
    {
        [ThreadStatic]
        private static OperationContext current;

        /// <summary>
        /// The context of the call this thread serves, or null outside a call.
        /// </summary>
        public static OperationContext Current
        {
            get { return current; }
            set { current = value; }
        }

        /// <summary>
        /// Facts about the incoming call, such as RemoteEndpointMessageProperty.Name.
        /// </summary>
        public MessageProperties IncomingMessageProperties { get; private set; }

        /// <summary>
        /// Makes a context with no properties.
        /// </summary>
        public OperationContext()
        {
            IncomingMessageProperties = new MessageProperties();
        }
    }

    /// <summary>
    /// A channel or host that is opened before use.
    /// </summary>
    public interface ICommunicationObject
    {
        /// <summary>
        /// Opens the object.
        /// </summary>
        void Open();
    }
}
