// Stands in for System.Net.PeerToPeer.PeerNameResolver, PeerNameRecordCollection and
// PeerNameRecord from PNRP (Windows' Peer Name Resolution Protocol), which .NET on Linux does not
// have. Resolving reads the registrations in the folder shared by the processes of this machine;
// every endpoint is a loopback address.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Text.Json;

namespace System.Net.PeerToPeer
{
    /// <summary>
    /// A registration found by a resolver.
    /// </summary>
    public class PeerNameRecord
    {
        /// <summary>
        /// The registered name.
        /// </summary>
        public PeerName PeerName { get; set; }

        /// <summary>
        /// Where the registering process listens: 127.0.0.1 and the registered port.
        /// </summary>
        public Collection<IPEndPoint> EndPointCollection { get; private set; }

        /// <summary>
        /// The registration's comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// The registration's data.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Makes an empty record.
        /// </summary>
        public PeerNameRecord()
        {
            EndPointCollection = new Collection<IPEndPoint>();
        }
    }

    /// <summary>
    /// The records a resolve found.
    /// </summary>
    public class PeerNameRecordCollection : Collection<PeerNameRecord>
    {
    }

    /// <summary>
    /// Finds the registrations of a peer name.
    /// </summary>
    public class PeerNameResolver
    {
        /// <summary>
        /// Returns the live registrations (of this and the other processes of this machine) whose
        /// classifier is the name's; registrations of ended processes are deleted on the way.
        /// </summary>
        public PeerNameRecordCollection Resolve(PeerName peerName)
        {
            var records = new PeerNameRecordCollection();
            string[] files;
            try
            {
                if (!Directory.Exists(PeerNameFolder.Path))
                    return records;
                files = Directory.GetFiles(PeerNameFolder.Path, "*.peer");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new PeerToPeerException("The peer name could not be resolved.", e);
            }

            foreach (string file in files)
            {
                PeerNameFile registration;
                try
                {
                    registration = JsonSerializer.Deserialize<PeerNameFile>(File.ReadAllText(file));
                    if (!PeerNameFolder.IsRunning(registration.ProcessId))
                    {
                        File.Delete(file);
                        continue;
                    }
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
                {
                    // Withdrawn while being read, or not ours to read: not a live registration.
                    continue;
                }

                if (registration.Classifier != peerName.Classifier)
                    continue;
                var record = new PeerNameRecord { PeerName = new PeerName(registration.Classifier, PeerNameType.Unsecured), Comment = registration.Comment, Data = registration.Data };
                record.EndPointCollection.Add(new IPEndPoint(IPAddress.Loopback, registration.Port));
                records.Add(record);
            }
            return records;
        }
    }
}
