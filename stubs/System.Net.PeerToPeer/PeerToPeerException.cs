// Stands in for System.Net.PeerToPeer.PeerToPeerException from PNRP, which .NET on Linux does not
// have. The stand-in throws it when the shared folder of registrations cannot be written or read,
// always with the cause as InnerException (the game shows InnerException.Message).
using System;

namespace System.Net.PeerToPeer
{
    /// <summary>
    /// A peer name could not be registered or resolved.
    /// </summary>
    public class PeerToPeerException : Exception
    {
        /// <summary>
        /// Makes the exception with its cause.
        /// </summary>
        public PeerToPeerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
