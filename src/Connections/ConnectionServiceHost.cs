using System;

using System.ServiceModel;

namespace ProjectSandGame.Connections
{
    /// <summary>
    /// this class represents the host for the ConnectionService
    /// </summary>
    public class ConnectionServiceHost
    {
        /// <summary>
        /// the service host
        /// </summary>
        private ServiceHost host;

        /// <summary>
        /// the ConnectionService
        /// </summary>
        private ConnectionService _Service;
        /// <summary>
        /// Gets or sets the service.
        /// </summary>
        /// <value>
        /// The service.
        /// </value>
        public ConnectionService Service
        {
            get { return _Service; }
            set { _Service = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionServiceHost"/> class.
        /// </summary>
        /// <param name="peerHostName">Name of the peer host.</param>
        /// <param name="port">The port.</param>
        public ConnectionServiceHost(string peerHostName, int port)
        {
            this.Service = new ConnectionService();

            Uri endpointAddress = new Uri(string.Format("net.p2p://{0}:{1}/ProjectSandSevice", peerHostName, port));
            // Passing an existing object requires the service to be InstanceContextMode.Single,
            // which ConnectionService declares. Base addresses are empty because the endpoint gets
            // an absolute address.
            host = new ServiceHost(this.Service, new Uri[] { });

            NetPeerTcpBinding binding = new NetPeerTcpBinding();
            binding.Security.Mode = SecurityMode.None;
            binding.Security.Transport.CredentialType = PeerTransportCredentialType.Password;
            host.AddServiceEndpoint(typeof(IConnectionService), binding, endpointAddress);

            // The host opens inside the constructor, so an error while opening is thrown to
            // whoever creates this object.
            host.Open();
        }
    }
}
