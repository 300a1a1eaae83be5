namespace ProjectSandGame.Connections
{
    #region Using Statements
    using System;
    using System.Net.PeerToPeer;
    using System.Threading;
    #endregion

    /// <summary>
    /// <para>Summary description for PeerResolver.</para>
    /// </summary>
    public class PeerResolver
    {
        private string classifier;
        private Thread resolver;
        private ResolvedPeersEventHandler eventHandler;

        /// <summary>
        /// Initializes a new instance of the PeerResolver class.
        /// </summary>
        public PeerResolver(string classifier, ResolvedPeersEventHandler method)
        {
            this.classifier = classifier;
            this.eventHandler = method;
        }

        /// <summary>
        /// Returns at once; the result arrives later through the handler, called on the background
        /// thread, not the game thread.
        /// </summary>
        public void Resolve()
        {
            this.resolver = new Thread(this.UpdateResolver);
            // Background thread, so a pending lookup does not keep the process alive on exit.
            this.resolver.IsBackground = true;
            this.resolver.Start();
        }

        private void UpdateResolver()
        {            
            string errorMessage = null;
            // Starts empty so the count check below still works when Resolve throws.
            var records = new PeerNameRecordCollection();
            var peerName = new PeerName(this.classifier, PeerNameType.Unsecured);
            var peerNameResolver = new PeerNameResolver();
            try
            {
                records = peerNameResolver.Resolve(peerName);
            }
            catch (PeerToPeerException ex)
            {
                errorMessage = string.Format("{0}\n{1}", ex.Message, ex.InnerException?.Message);
            }

            // A failed lookup leaves the collection empty and keeps the exception message set
            // above.
            if (records.Count == 0)
            {
                errorMessage ??= "There are no hosts available!";                
            }
            else
            {
                errorMessage = string.Empty;
            }

            // Handler is always called one second after the lookup finishes, whether or not hosts
            // were found.
            Thread.Sleep(1000);
            this.eventHandler(new PeerNameRecordCollectionEventArgs(records, errorMessage));
        }           
    }

    /// <summary>
    /// <para>Summary description for PeerNameRecordCollectionEventArgs.</para>
    /// </summary>
    public class PeerNameRecordCollectionEventArgs : EventArgs
    {
        /// <summary>
        /// Peer records
        /// </summary>
        public readonly PeerNameRecordCollection Records;

        /// <summary>
        /// Error message
        /// </summary>
        public readonly string errorMessage;

        /// <summary>
        /// Initializes a new instance of the PeerNameRecordCollectionEventArgs class.
        /// </summary>
        public PeerNameRecordCollectionEventArgs(PeerNameRecordCollection Records, string errorMessage)
        {
            // Empty errorMessage means hosts were found; otherwise Records is empty and the
            // message says why.
            this.Records = Records;
            this.errorMessage = errorMessage;
        }
    }
}
