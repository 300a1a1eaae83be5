// Stands in for System.Net.PeerToPeer.PeerNameRegistration from PNRP (Windows' Peer Name
// Resolution Protocol), which .NET on Linux does not have. Start writes the registration (with this
// process's id) as one file into the folder shared by the processes of this machine; Stop and the
// end of the process delete it.
using System;
using System.IO;
using System.Text.Json;

namespace System.Net.PeerToPeer
{
    /// <summary>
    /// Publishes a peer name with a port, a comment and data.
    /// </summary>
    public class PeerNameRegistration
    {
        private readonly PeerName peerName;
        private readonly int port;
        private string file;

        /// <summary>
        /// Free text published with the name.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Bytes published with the name.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Prepares a registration of the name at the given port; Start publishes it.
        /// </summary>
        public PeerNameRegistration(PeerName name, int port, Cloud cloud)
        {
            peerName = name;
            this.port = port;
        }

        /// <summary>
        /// Publishes the name; resolvers of this machine find it from now until Stop or the end of
        /// this process.
        /// </summary>
        public void Start()
        {
            int processId = Environment.ProcessId;
            var record = new PeerNameFile { ProcessId = processId, Classifier = peerName.Classifier, Port = port, Comment = Comment, Data = Data };
            try
            {
                Directory.CreateDirectory(PeerNameFolder.Path);
                if (file == null)
                {
                    file = Path.Combine(PeerNameFolder.Path, processId + "-" + Guid.NewGuid().ToString("N") + ".peer");
                    AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
                }
                // Written beside and then moved, so that a resolver never reads half a file.
                File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(record));
                File.Move(file + ".tmp", file, true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new PeerToPeerException("The peer name could not be registered.", e);
            }
        }

        /// <summary>
        /// Withdraws the name.
        /// </summary>
        public void Stop()
        {
            if (file == null)
                return;
            AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;
            File.Delete(file);
            file = null;
        }

        private void OnProcessExit(object sender, EventArgs e)
        {
            Stop();
        }
    }
}
