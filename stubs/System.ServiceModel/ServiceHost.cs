// Stands in for WCF's ServiceHost: the served WCF packages lack the server side and the peer
// (net.p2p) transport. The stand-in listens on 127.0.0.1 at the port of each endpoint address and
// runs every call it receives on the singleton service, on a background thread, with
// OperationContext.Current holding the caller's address. A call arrives on its own connection as
// the operation name and the JSON array of its arguments, each a length-prefixed string
// (BinaryWriter.Write(string)); ChannelFactory writes them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel.Channels;
using System.Text.Json;
using System.Threading;

namespace System.ServiceModel
{
    /// <summary>
    /// Serves one service object at its endpoints.
    /// </summary>
    public class ServiceHost : ICommunicationObject
    {
        private static readonly Dictionary<int, KeyValuePair<ServiceHost, Type>> servedPorts = new Dictionary<int, KeyValuePair<ServiceHost, Type>>();
        private readonly object singletonInstance;
        private readonly List<KeyValuePair<Type, Uri>> endpoints = new List<KeyValuePair<Type, Uri>>();

        /// <summary>
        /// Prepares to serve the given object; base addresses are not used by the stand-in.
        /// </summary>
        public ServiceHost(object singletonInstance, params Uri[] baseAddresses)
        {
            this.singletonInstance = singletonInstance;
        }

        /// <summary>
        /// Adds an endpoint serving the contract at the address (only its port is used).
        /// </summary>
        public void AddServiceEndpoint(Type implementedContract, NetPeerTcpBinding binding, Uri address)
        {
            endpoints.Add(new KeyValuePair<Type, Uri>(implementedContract, address));
        }

        /// <summary>
        /// Starts listening at every endpoint. A port that an earlier host of this process serves
        /// is taken over by this one: the game never closes its host, and a process that makes a
        /// new game (as the tests do) makes a new host at the same port.
        /// </summary>
        public void Open()
        {
            lock (servedPorts)
            {
                foreach (KeyValuePair<Type, Uri> endpoint in endpoints)
                {
                    int port = endpoint.Value.Port;
                    if (!servedPorts.ContainsKey(port))
                    {
                        var listener = new TcpListener(IPAddress.Loopback, port);
                        listener.Start();
                        new Thread(() => Listen(listener, port)) { IsBackground = true }.Start();
                    }
                    servedPorts[port] = new KeyValuePair<ServiceHost, Type>(this, endpoint.Key);
                }
            }
        }

        private static void Listen(TcpListener listener, int port)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                KeyValuePair<ServiceHost, Type> served;
                lock (servedPorts)
                    served = servedPorts[port];
                new Thread(() => served.Key.Serve(client, served.Value)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client, Type contract)
        {
            try
            {
                string operation;
                JsonElement[] arguments;
                var caller = (IPEndPoint)client.Client.RemoteEndPoint;
                using (client)
                using (var reader = new BinaryReader(client.GetStream()))
                {
                    operation = reader.ReadString();
                    arguments = JsonSerializer.Deserialize<JsonElement[]>(reader.ReadString());
                }

                MethodInfo method = contract.GetMethod(operation);
                if (method == null || method.GetCustomAttribute<OperationContractAttribute>() == null)
                    throw new InvalidOperationException(operation + " is not an operation of " + contract.Name + ".");
                ParameterInfo[] parameters = method.GetParameters();
                var values = new object[parameters.Length];
                for (int i = 0; i < values.Length; i++)
                    values[i] = arguments[i].Deserialize(parameters[i].ParameterType);

                OperationContext.Current = new OperationContext();
                OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] = new RemoteEndpointMessageProperty(caller.Address.ToString(), caller.Port);
                method.Invoke(singletonInstance, values);
            }
            catch (Exception e)
            {
                // A one-way call has nobody to report to; it must not end the process either.
                Console.Error.WriteLine("ServiceHost: a call failed: " + (e is TargetInvocationException ? e.InnerException : e));
            }
        }
    }
}
