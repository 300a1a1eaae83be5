/*
 * Sets up this game's peer-to-peer presence: at construction it creates an unsecured PeerName from
 * the game name and version, starts a ConnectionServiceHost on a port picked once per process, and
 * wires the service's two callbacks. Joining is a handshake in which HelloCanIJoin sends our
 * username and endpoint to a host's endpoint. On the host side, OnNewPeerHasContactedUs replies by
 * calling Confirmation(true) on the caller's endpoint.
 */
using System;
using System.Linq;

using System.Net.PeerToPeer;
using System.ServiceModel;
using System.IO;

using System.Net;
using System.Net.Sockets;

namespace ProjectSandGame.Connections
{
    public class ConnectionManager
    {

        ProjectSandGame ourGame;

        //My player name
        public PeerName MyPeerName { get; private set; }

        //Connection Service
        public ConnectionServiceHost Host { get; private set; }
        public ConnectionServiceProxy[] OtherPeers { get; private set; }

        /// <summary>
        /// A static initializer, so the port is chosen once, when the type is first used, and every
        /// instance shares it.
        /// </summary>
        public static int MyFreePort = FindFreePort();
        /// <summary>
        /// Name and version are joined, so peers of a different version register under a different
        /// classifier.
        /// </summary>
        public static string Classifier = ProjectSandGame.GameName + ProjectSandGame.GameVersion;
        
        public ConnectionManager(ProjectSandGame ourGame)
        {
            this.ourGame = ourGame;

            MyPeerName = new PeerName(Classifier, PeerNameType.Unsecured);

            Host = new ConnectionServiceHost(MyPeerName.PeerHostName, MyFreePort);

            Host.Service.ClientReceivedEventHandler = new ClientReceivedEventHandler(OnNewPeerHasContactedUs);
            Host.Service.ConfirmationReceivedEventHandler = new ConfirmationReceivedEventHandler(OnConfirmationReceived);

            OtherPeers = new ConnectionServiceProxy[19];
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            
        }

        public void HelloCanIJoin(Host host, Client me)
        {
            // Each call builds a new proxy for the target endpoint; nothing is stored in
            // OtherPeers.
            var proxy = new ConnectionServiceProxy(host.EndpointAddress);

            proxy.HelloCanIJoin(me.Username, me.EndpointAddress);
        }
        
        void OnNewPeerHasContactedUs(ClientEventArgs e)
        {

            //create proxy to allow someone to contact you back
            var proxy = new ConnectionServiceProxy(e.client.EndpointAddress);
            proxy.Confirmation(true);            
        }

        void OnConfirmationReceived(ConfirmationEventArgs e)
        {

        }

        /// <summary>
        /// Binding to port 0 makes the OS assign a free TCP port, which is read back from
        /// LocalEndPoint. The socket is closed when the using block ends, and only the number is
        /// kept.
        /// </summary>
        private static int FindFreePort()
        {
            int port = 0;
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.Bind(endPoint);
                IPEndPoint local = (IPEndPoint)socket.LocalEndPoint;
                port = local.Port;
            }
            if (port == 0)
                throw new Exception("Unable to find free port!");
            return port;
        }

        
    }
}
