/*
 * Converts peer name records into Host values by decoding each record's Data as UTF-16 text
 * holding "key:value;" pairs for the username, arena and game type. The first endpoint of the
 * record supplies the IP, the port and a net.p2p address. A second overload drops records whose
 * text lacks any of the given filter strings before converting. Three bubble sorts reorder the
 * resulting array in place by one text field each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.PeerToPeer;
using System.ServiceModel;


namespace ProjectSandGame.Connections
{
    public struct Host
    {
        public string HostUsername { get; private set; } //name of the host
        public string EndpointAddress { get; private set; } // ip:port
        public string IP { get; private set; }
        public int Port { get; private set; }
        public string ArenaName { get; private set; }
        public string GameType { get; private set; }

        //Convert from PeerNameRecord to Host
        public static Host[] GetFromPeerNameRecordCollection(PeerNameRecordCollection collection)
        {
            var u = new UnicodeEncoding();
            var hosts = new Host[collection.Count];
            for (int i = 0; i < hosts.Length; i++)
            {
                string byteString = u.GetString(collection[i].Data);

                string userName = byteString.Substring(byteString.IndexOf("HostUsername:") + 13);
                userName = userName.Remove(userName.IndexOf(";"));
                string arena = byteString.Substring(byteString.IndexOf("ArenaName:")+10);
                arena = arena.Remove(arena.IndexOf(";"));
                string gType = byteString.Substring(byteString.IndexOf("GameType:")+9);
                gType = gType.Remove(gType.IndexOf(";"));
                hosts[i].HostUsername = userName;
                // Only EndPointCollection[0] is used; any further endpoints in a record are
                // ignored.
                hosts[i].EndpointAddress = String.Format("net.p2p://{0}:{1}/ProjectSandSevice", collection[i].PeerName.PeerHostName, collection[i].EndPointCollection[0].Port);
                hosts[i].IP = collection[i].EndPointCollection[0].Address.ToString();                
                hosts[i].Port = collection[i].EndPointCollection[0].Port;
                hosts[i].ArenaName = arena;
                hosts[i].GameType = gType;
            }
            return hosts;
        }
        
        //Convert from PeerNameRecord to Host using filters, which may be GameType, HostUserName, etc.
        public static Host[] GetFromPeerNameRecordCollection(PeerNameRecordCollection collection, string[] filters)
        {
            var u = new UnicodeEncoding();
            // Removals change the caller's collection, since no copy is made.
            // remove non-matching results from the collection
            for (int i = 0; i < filters.Length; i++)
            {
                // j advances only when a record is kept, because a removal shifts the next record
                // into slot j.
                for (int j = 0; j < collection.Count; )
                {
                    string byteString = u.GetString(collection[j].Data);
                    if (!byteString.Contains(filters[i]))
                        collection.Remove(collection[j]);
                    else
                        j++;
                }
            }
            return GetFromPeerNameRecordCollection(collection);
        }

        //Sort hosts accroding to game type
        public static Host[] SortAccordingToGameType(Host[] hosts)
        {
            // bubble sorting
            bool noChanges;
            do
            {
                noChanges = true;
                for (int i = 0; i < hosts.Length-1; i++)
                {
                    if (String.Compare(hosts[i].GameType, hosts[i+1].GameType) == 1 )
                    {
                        Host tempHost = hosts[i];
                        hosts[i] = hosts[i + 1];
                        hosts[i + 1] = tempHost;
                        noChanges = false;
                    }
                }
            } while (!noChanges);
            
            return hosts;
        }

        //Sort hosts Host user name
        public static Host[] SortAccordingToHostUsername(Host[] hosts)
        {
            // bubble sorting
            bool noChanges;
            do
            {
                noChanges = true;
                for (int i = 0; i < hosts.Length - 1; i++)
                {
                    if (String.Compare(hosts[i].HostUsername, hosts[i + 1].HostUsername) == 1)
                    {
                        Host tempHost = hosts[i];
                        hosts[i] = hosts[i + 1];
                        hosts[i + 1] = tempHost;
                        noChanges = false;
                    }
                }
            } while (!noChanges);

            return hosts;
        }
        //Sort hosts according to arena name
        public static Host[] SortAccordingToArenaName(Host[] hosts)
        {
            // bubble sorting
            bool noChanges;
            do
            {
                noChanges = true;
                for (int i = 0; i < hosts.Length - 1; i++)
                {
                    if (String.Compare(hosts[i].ArenaName, hosts[i + 1].ArenaName) == 1)
                    {
                        Host tempHost = hosts[i];
                        hosts[i] = hosts[i + 1];
                        hosts[i + 1] = tempHost;
                        noChanges = false;
                    }
                }
            } while (!noChanges);

            return hosts;
        }
    }

    
}
