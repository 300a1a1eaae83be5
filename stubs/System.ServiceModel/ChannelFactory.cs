// Stands in for WCF's ChannelFactory<TChannel> over NetPeerTcpBinding: the served WCF packages lack
// the peer (net.p2p) transport. The channel is a DispatchProxy implementing TChannel; each one-way
// operation connects to 127.0.0.1 at the port of the address and sends the operation name and the
// JSON array of its arguments as two length-prefixed strings (BinaryWriter.Write(string)), which
// the stand-in ServiceHost reads. Nobody listening there gives EndpointNotFoundException.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;

namespace System.ServiceModel
{
    /// <summary>
    /// Makes channels to services.
    /// </summary>
    public class ChannelFactory<TChannel>
    {
        /// <summary>
        /// Makes a channel to the service at the address. TChannel is the contract interface; to be
        /// opened as ICommunicationObject it must derive from that interface as well.
        /// </summary>
        public static TChannel CreateChannel(NetPeerTcpBinding binding, EndpointAddress endpointAddress)
        {
            TChannel channel = DispatchProxy.Create<TChannel, PeerChannel>();
            ((PeerChannel)(object)channel).Address = endpointAddress.Uri;
            return channel;
        }
    }

    /// <summary>
    /// Carries the calls made on a channel.
    /// </summary>
    internal class PeerChannel : DispatchProxy
    {
        internal Uri Address;

        /// <summary>
        /// Runs ICommunicationObject.Open (nothing to do: every call connects by itself) or sends a
        /// one-way operation.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (targetMethod.DeclaringType == typeof(ICommunicationObject))
                return null;

            OperationContractAttribute operation = targetMethod.GetCustomAttribute<OperationContractAttribute>();
            if (operation == null || !operation.IsOneWay)
                throw new NotSupportedException("The stand-in channel carries only one-way operations; " + targetMethod.Name + " is not one.");

            using (var client = new TcpClient())
            {
                try
                {
                    client.Connect(IPAddress.Loopback, Address.Port);
                }
                catch (SocketException e)
                {
                    throw new EndpointNotFoundException(string.Format("There was no endpoint listening at {0} that could accept the message.", Address), e);
                }
                using (var writer = new BinaryWriter(client.GetStream()))
                {
                    writer.Write(targetMethod.Name);
                    writer.Write(JsonSerializer.Serialize(args));
                }
            }
            return null;
        }
    }
}
