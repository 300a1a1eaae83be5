// Stands in for System.Net.PeerToPeer.PeerName, PeerNameType and Cloud from PNRP (Windows' Peer
// Name Resolution Protocol), which .NET on Linux does not have. Names here are plain strings that
// the stand-in registration and resolver match through a folder shared by the processes of this
// machine (see PeerNameFolder).
using System;
using System.Text;

namespace System.Net.PeerToPeer
{
    /// <summary>
    /// Whether a peer name is bound to a publisher key (secured) or free for anyone (unsecured).
    /// </summary>
    public enum PeerNameType
    {
        Secured,
        Unsecured
    }

    /// <summary>
    /// The scope a name is registered in; the stand-in has one, this machine.
    /// </summary>
    public sealed class Cloud
    {
        /// <summary>
        /// The global cloud; here it reaches the other processes of this machine.
        /// </summary>
        public static readonly Cloud Global = new Cloud();

        private Cloud()
        {
        }
    }

    /// <summary>
    /// An unsecured peer name "0.classifier".
    /// </summary>
    public class PeerName
    {
        /// <summary>
        /// The classifier the name was made from.
        /// </summary>
        public string Classifier { get; private set; }

        /// <summary>
        /// The name as a host name that a URI accepts: "0." and the lower-case classifier, with
        /// every character other than a letter, digit, '.' or '-' turned into '-'.
        /// </summary>
        public string PeerHostName { get; private set; }

        /// <summary>
        /// Makes a peer name. The stand-in has no publisher keys, so only unsecured names exist.
        /// </summary>
        public PeerName(string classifier, PeerNameType peerNameType)
        {
            if (peerNameType != PeerNameType.Unsecured)
                throw new NotSupportedException("The PNRP stand-in has no publisher keys, so it makes only unsecured names.");

            Classifier = classifier;
            var host = new StringBuilder("0.");
            foreach (char c in classifier.ToLowerInvariant())
                host.Append((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '.' || c == '-' ? c : '-');
            PeerHostName = host.ToString();
        }

        /// <summary>
        /// The name as "0.classifier".
        /// </summary>
        public override string ToString()
        {
            return "0." + Classifier;
        }
    }
}
