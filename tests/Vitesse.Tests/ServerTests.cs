/*
 * Runs the CompServer singleton on a free loopback port and talks to it as a client that reads and
 * writes one JSON object per line. One session covers the snapshot on connect, message options
 * that filter later pushes, renumber and delete notices, the client limit and closing on disable.
 * The finally block disables the server, detaches the competition and writes the saved address and
 * port back into Settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Data;
using Vitesse.Properties;
using Vitesse.Server;
using Xunit;

namespace Vitesse.Tests
{
    [Collection("Net")]
    public class ServerTests
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read and then released for the server
        /// to bind.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Polls every 10 ms and fails the test after 5 seconds. It waits for the server to apply a
        /// message the client sent.
        /// </summary>
        internal static void Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void ClientGetsSnapshotChosenPushesAndCloseOnDisable()
        {
            // Saved first so the finally block can write these settings back.
            string address = Settings.Default.CompServerAddress;
            int port = Settings.Default.CompServerPort;
            CompServer server = CompServer.GetInstance();
            try
            {
                server.Address = "127.0.0.1";
                server.Port = FreePort();
                var competition = new Competition.Competition { Name = "Winter Cup" };
                var race = new PairsRace(competition, new RaceDistance(500), Race.RaceType.Men);
                competition.Races.Add(race);
                server.Competition = competition;
                server.Enabled = true;
                Assert.True(server.Enabled);

                using var client = new TcpClient();
                client.Connect(IPAddress.Loopback, server.Port);
                client.ReceiveTimeout = 5000;
                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                // ReadLine returns null once the server closes the connection, which the last
                // asserts rely on.
                Func<JObject> next = () => JObject.Parse(reader.ReadLine());

                // The first line after connecting wraps the whole competition, skaters included,
                // under competition.
                JObject snapshot = (JObject)next()["competition"];
                Assert.Equal("Winter Cup", (string)snapshot["info"]["name"]);
                Assert.Equal(500, (int)snapshot["races"][0]["distance"]);
                Assert.NotNull(snapshot["skaters"]);

                // Info and races only: skater changes are held back.
                writer.WriteLine("{\"msgoptions\":{\"info\":true,\"skaters\":false,\"races\":true}}");
                // The options are applied on the server's side, so the test waits for the client's
                // flag to change before causing any events.
                Until(() => !server.Clients[0].SendParticipants);
                // Skater messages are off, so this deletion sends nothing and the next line read
                // is the info change.
                server.SkaterDeleted(7);
                competition.Name = "Spring Cup";
                Assert.Equal("Spring Cup", (string)next()["info"]["name"]);
                // Grouping the race is followed by a races message for it, and RaceDeleted by a
                // racedel array of ids.
                new RaceGroup(competition).Races.Add(race);
                server.RaceDeleted(race.Id);
                Assert.Equal(race.Id, (ushort)next()["races"][0]["id"]);
                Assert.Equal("[" + race.Id + "]", next()["racedel"].ToString(Newtonsoft.Json.Formatting.None));

                // Skaters only: race changes are held back.
                writer.WriteLine("{\"msgoptions\":{\"info\":false,\"skaters\":true,\"races\":false}}");
                // Waiting again for the server to take the new options before changing anything.
                Until(() => !server.Clients[0].SendRaces);
                // Race and info changes made now must send nothing, so the next two lines are the
                // renumber and delete notices.
                race.Group.Races.Remove(race);
                competition.Name = "Summer Cup";
                server.SkaterRenumber(new Tuple<uint, uint>(3, 4));
                server.SkaterDeleted(4);
                Assert.Equal("{\"skaternum\":[{\"old\":3,\"new\":4}]}", next().ToString(Newtonsoft.Json.Formatting.None));
                Assert.Equal("{\"skaterdel\":[4]}", next().ToString(Newtonsoft.Json.Formatting.None));

                // At most five clients: four more get the snapshot, a sixth is closed at once.
                var readers = new List<StreamReader>();
                // Five more connections make six in all; the first four of them fill the limit of
                // five.
                for (int i = 0; i < 5; i++)
                {
                    var more = new TcpClient();
                    more.Connect(IPAddress.Loopback, server.Port);
                    more.ReceiveTimeout = 5000;
                    readers.Add(new StreamReader(more.GetStream()));
                }
                for (int i = 0; i < 4; i++)
                    Assert.StartsWith("{\"competition\"", readers[i].ReadLine());
                // The sixth connection is closed without a snapshot, so ReadLine returns null.
                Assert.Null(readers[4].ReadLine());

                server.Enabled = false;
                // Disabling closes every client, so both readers reach end of stream.
                Assert.Null(reader.ReadLine());
                Assert.Null(readers[0].ReadLine());
            }
            finally
            {
                server.Enabled = false;
                server.Competition = null;
                Settings.Default.CompServerAddress = address;
                Settings.Default.CompServerPort = port;
                Settings.Default.Save();
            }
        }
    }
}
