// Part of the stand-in for PNRP (Windows' Peer Name Resolution Protocol), which .NET on Linux does
// not have. Registrations reach the resolvers of the other processes of this machine through a
// shared folder holding one JSON file per registration; a file whose process has ended is skipped
// and deleted.
using System;
using System.Diagnostics;

namespace System.Net.PeerToPeer
{
    /// <summary>
    /// One registration as written to the shared folder.
    /// </summary>
    internal class PeerNameFile
    {
        public int ProcessId { get; set; }
        public string Classifier { get; set; }
        public int Port { get; set; }
        public string Comment { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The shared folder, &lt;temp&gt;/ProjectSandPeerNames.
    /// </summary>
    internal static class PeerNameFolder
    {
        public static string Path
        {
            get { return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ProjectSandPeerNames"); }
        }

        /// <summary>
        /// True while the process with this id runs.
        /// </summary>
        public static bool IsRunning(int processId)
        {
            try
            {
                using (Process process = Process.GetProcessById(processId))
                    return !process.HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
