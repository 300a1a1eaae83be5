// Stands in for WCF's NetPeerTcpBinding and its security settings: the served WCF packages lack it.
// The stand-in carries calls over plain loopback TCP (see ServiceHost and ChannelFactory), so these
// settings are kept but change nothing.
using System;

namespace System.ServiceModel
{
    /// <summary>
    /// Whether messages are secured.
    /// </summary>
    public enum SecurityMode
    {
        None
    }

    /// <summary>
    /// How peers prove who they are.
    /// </summary>
    public enum PeerTransportCredentialType
    {
        Password
    }

    /// <summary>
    /// The transport part of the peer security settings.
    /// </summary>
    public class PeerTransportSecuritySettings
    {
        /// <summary>
        /// How peers prove who they are.
        /// </summary>
        public PeerTransportCredentialType CredentialType { get; set; }
    }

    /// <summary>
    /// The security settings of a peer binding.
    /// </summary>
    public class PeerSecuritySettings
    {
        /// <summary>
        /// Whether messages are secured.
        /// </summary>
        public SecurityMode Mode { get; set; }

        /// <summary>
        /// The transport settings.
        /// </summary>
        public PeerTransportSecuritySettings Transport { get; private set; }

        /// <summary>
        /// Makes the settings with default transport settings.
        /// </summary>
        public PeerSecuritySettings()
        {
            Transport = new PeerTransportSecuritySettings();
        }
    }

    /// <summary>
    /// The binding of net.p2p addresses: here loopback TCP to the address's port.
    /// </summary>
    public class NetPeerTcpBinding
    {
        /// <summary>
        /// The security settings.
        /// </summary>
        public PeerSecuritySettings Security { get; private set; }

        /// <summary>
        /// Makes a binding with default settings.
        /// </summary>
        public NetPeerTcpBinding()
        {
            Security = new PeerSecuritySettings();
        }
    }
}
