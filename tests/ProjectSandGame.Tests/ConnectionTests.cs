/*
 * Checks hosting, finding and joining games against local listeners, plus the parsing, filtering
 * and sorting of host records and the paging of the join menu. Records builds resolver-style
 * records whose Unicode data and loopback ports stand in for real peers. FreePort supplies ports
 * nothing listens on, and Call reaches the private handlers the join menu state runs on its
 * events. Callbacks arrive on other threads, so each test waits on a ManualResetEventSlim with a
 * 10-second cap.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.PeerToPeer;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using ProjectSandGame.Connections;
using ProjectSandGame.Controls;
using Xunit;

namespace ProjectSandGame.Tests
{
    /// <summary>
    /// Hosting, finding and joining games (issue 5), and the rules of the host list.
    /// </summary>
    public class ConnectionTests
    {
        [Fact]
        public void AHostedGameIsFoundWithItsDataAndEndpoint()
        {
            // As HostGameMenuState.OnStartHostingClicked registers a game.
            string user = "host" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var registration = new PeerNameRegistration(new PeerName(ConnectionManager.Classifier, PeerNameType.Unsecured), 40123, Cloud.Global);
            registration.Comment = ProjectSandGame.GameVersion;
            // The data is UTF-16 text of Key:Value pairs ended by semicolons, the form
            // Host.GetFromPeerNameRecordCollection reads its fields from.
            registration.Data = new UnicodeEncoding().GetBytes("HostUsername:" + user + ";ArenaName:Reactor;GameType:Deathmatch;");
            registration.Start();

            PeerNameRecordCollectionEventArgs found = null;
            var done = new ManualResetEventSlim();
            new PeerResolver(ConnectionManager.Classifier, e => { found = e; done.Set(); }).Resolve();
            // Wait returns false after 10 seconds, so a resolver that never answers fails the test
            // instead of hanging it.
            Assert.True(done.Wait(10000));
            // Stopped only after the callback, because the name must stay registered while it is
            // resolved.
            registration.Stop();

            Assert.Equal("", found.errorMessage);
            Host host = Host.GetFromPeerNameRecordCollection(found.Records, new[] { user }).Single();
            Assert.Equal(new[] { user, "Reactor", "Deathmatch", "127.0.0.1" }, new[] { host.HostUsername, host.ArenaName, host.GameType, host.IP });
            Assert.Equal(40123, host.Port);
            // The expected address is rebuilt from an equal unsecured peer name, the registered
            // port 40123 and the service path.
            Assert.Equal("net.p2p://" + new PeerName(ConnectionManager.Classifier, PeerNameType.Unsecured).PeerHostName + ":40123/ProjectSandSevice", host.EndpointAddress);
        }

        [Fact]
        public void AJoinRequestReachesTheHostWhichConfirmsToTheGivenAddress()
        {
            // The manager's own host serves at ConnectionManager.MyFreePort, which the record
            // built below points at.
            var manager = new ConnectionManager(null);
            int joinerPort = FreePort();
            // A second host on a free port plays the joining player, the place the host's
            // confirmation must be sent to.
            var joiner = new ConnectionServiceHost(manager.MyPeerName.PeerHostName, joinerPort);
            ClientEventArgs asked = null;
            ConfirmationEventArgs answered = null;
            var done = new ManualResetEventSlim();
            ClientReceivedEventHandler answer = manager.Host.Service.ClientReceivedEventHandler;
            // The wrapper records the request and then calls the saved handler, because that
            // handling is what answers the joiner; without it done would never be set.
            manager.Host.Service.ClientReceivedEventHandler = e => { asked = e; answer(e); };
            joiner.Service.ConfirmationReceivedEventHandler = e => { answered = e; done.Set(); };

            Host host = Host.GetFromPeerNameRecordCollection(Records(ConnectionManager.MyFreePort, "HostUsername:h;ArenaName:Reactor;GameType:Deathmatch;"))[0];
            // The confirmation is expected at joinerPort, so this address, not the host's, decides
            // where the answer arrives.
            string joinerAddress = "net.p2p://" + manager.MyPeerName.PeerHostName + ":" + joinerPort + "/ProjectSandSevice";
            manager.HelloCanIJoin(host, Client.CreateNew("alice", joinerAddress));

            Assert.True(done.Wait(10000));
            Assert.Equal(new[] { "127.0.0.1", "alice", joinerAddress }, new[] { asked.ip, asked.client.Username, asked.client.EndpointAddress });
            Assert.True(answered.granted);
            // The serving side puts each caller's loopback address in the operation context, so
            // both sides see 127.0.0.1.
            Assert.Equal("127.0.0.1", answered.ip);
        }

        [Fact]
        public void ACallToAPortNobodyListensOnReturnsTheErrorText()
        {
            // FreePort released its port, so no host listens at this address.
            var proxy = new ConnectionServiceProxy("net.p2p://0.projectsandgamev0.0.0:" + FreePort() + "/ProjectSandSevice");

            // A failed call comes back as the returned string holding the exception's type name
            // instead of being thrown.
            Assert.Contains("EndpointNotFoundException", proxy.HelloCanIJoin("alice", "net.p2p://x:1/ProjectSandSevice"));
        }

        [Fact]
        public void HostsAreParsedFilteredBySeveralTermsAndSorted()
        {
            // The four records get ports 5000 to 5003. Only cat (5000) and dan (5003) carry both
            // Reactor and Deathmatch, since bob's arena is Zoo and ann's type is Capture the Flag;
            // the survivors keep record order.
            Host[] hosts = Host.GetFromPeerNameRecordCollection(Records(5000,
                "HostUsername:cat;ArenaName:Reactor;GameType:Deathmatch;",
                "HostUsername:bob;ArenaName:Zoo;GameType:Deathmatch;",
                "HostUsername:ann;ArenaName:Reactor;GameType:Capture the Flag;",
                "HostUsername:dan;ArenaName:Reactor;GameType:Deathmatch;"), new[] { "Reactor", "Deathmatch" });

            Assert.Equal(new[] { "cat", "dan" }, hosts.Select(h => h.HostUsername));
            Assert.Equal(new[] { 5000, 5003 }, hosts.Select(h => h.Port));

            // Without terms every record is kept, and each sort orders by a single field.
            hosts = Host.GetFromPeerNameRecordCollection(Records(5000,
                "HostUsername:cat;ArenaName:B;GameType:Y;", "HostUsername:ann;ArenaName:C;GameType:X;", "HostUsername:bob;ArenaName:A;GameType:Z;"));
            Assert.Equal(new[] { "ann", "bob", "cat" }, Host.SortAccordingToHostUsername(hosts).Select(h => h.HostUsername));
            Assert.Equal(new[] { "A", "B", "C" }, Host.SortAccordingToArenaName(hosts).Select(h => h.ArenaName));
            Assert.Equal(new[] { "X", "Y", "Z" }, Host.SortAccordingToGameType(hosts).Select(h => h.GameType));
        }

        /// <summary>
        /// Nine hosts make three pages that wrap at both ends, and the Join of a cell other than the
        /// first sends the request to that cell's host.
        /// </summary>
        [Fact]
        public void JoinMenuPagesWrapAndTheSecondCellSendsTheJoinRequest()
        {
            int hostPort = FreePort();
            var chosen = new ConnectionServiceHost("h", hostPort);
            ClientEventArgs asked = null;
            var done = new ManualResetEventSlim();
            chosen.Service.ClientReceivedEventHandler = e => { asked = e; done.Set(); };
            // Nine records at consecutive ports from another free port, so none of them reaches a
            // listener yet.
            PeerNameRecordCollection records = Records(FreePort(), Enumerable.Range(0, 9).Select(i => "HostUsername:h" + i + ";ArenaName:Reactor;GameType:Deathmatch;").ToArray());
            // Only h5's endpoint is pointed at the listening host, so the request arriving there
            // proves that cell chose h5.
            records[5].EndPointCollection[0] = new IPEndPoint(IPAddress.Loopback, hostPort);

            using (var d = new Driver())
            {
                var join = (JoinGameMenuState)d.Game.JoinGameMenuState;
                d.Manager.PushState(join.Value);
                // Control 35 of the join menu is the page label.
                Label pages = (Label)Driver.Controls(join.Value)[35];
                // Invoked directly with the records, as a finished resolve would deliver them.
                Call(join, "OnResolved", new PeerNameRecordCollectionEventArgs(records, string.Empty));
                Assert.Equal("Pages 1/3", pages.Text);
                // Left from page 1 wraps to page 3; the two Right clicks then go 3 to 1 to 2.
                Call(join, "OnLeftClicked", null, EventArgs.Empty);
                Assert.Equal("Pages 3/3", pages.Text);
                Call(join, "OnRightClicked", null, EventArgs.Empty);
                Call(join, "OnRightClicked", null, EventArgs.Empty);
                Assert.Equal("Pages 2/3", pages.Text);

                // Page 2 shows h4 first, four hosts a page (nine hosts make ceil(9/4) = 3 pages),
                // so its second cell is h5.
                Call(join, "OnSecondClicked", null, EventArgs.Empty);

                Assert.Equal("h5", join.ChosenHost.HostUsername);
                Assert.True(join.IsJoining);
                Assert.True(done.Wait(10000));
                Assert.Equal(d.Game.ConnectMenuState.GetUser(), asked.client.Username);
                // The joiner's address is the game's own host at MyFreePort, where the host's
                // answer would go.
                Assert.Equal("net.p2p://" + d.Game.ConnectionManager.MyPeerName.PeerHostName + ":" + ConnectionManager.MyFreePort + "/ProjectSandSevice", asked.client.EndpointAddress);
            }
        }

        /// <summary>
        /// Records as a resolver returns them, the i-th with the given data at port + i.
        /// </summary>
        private static PeerNameRecordCollection Records(int port, params string[] data)
        {
            var records = new PeerNameRecordCollection();
            for (int i = 0; i < data.Length; i++)
            {
                var record = new PeerNameRecord { PeerName = new PeerName(ConnectionManager.Classifier, PeerNameType.Unsecured), Data = new UnicodeEncoding().GetBytes(data[i]) };
                // The i-th record's endpoint is port + i on loopback; tests rely on this to tell
                // hosts apart by port.
                record.EndPointCollection.Add(new IPEndPoint(IPAddress.Loopback, port + i));
                records.Add(record);
            }
            return records;
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose an unused port, read back from LocalEndpoint before
            // the listener is stopped to free it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Call(object target, string method, params object[] args)
        {
            // Only non-public instance methods are looked up, which is where the menu state's
            // event handlers sit.
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }
    }
}
