/*
 * Publishes the current competition to network clients as single-line JSON messages through one
 * shared AsyncServer, built on the first GetInstance call. Server events keep a CompServClient
 * list in step with connections. A new client receives the whole competition at once, and a client
 * can send a msgoptions object to choose which broadcasts it wants. Updates arrive through the
 * public RaceUpdated, RaceDeleted, SkaterUpdated, SkaterDeleted and SkaterRenumber calls, and
 * through PropertyChanged from the competition and its track, which resends the competition info.
 * Address, port and enabled state are saved in the application settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Vitesse.Export.Json;
using Vitesse.Json;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;
using Vitesse.Competition.Races;
using Vitesse.Properties;

namespace Vitesse.Server
{
    class CompServer : INotifyPropertyChanged
    {
        /// <summary>
        /// Used whenever the stored port setting is 0.
        /// </summary>
        private const int PortDefault = 19183;

        /// <summary>
        /// Property names used in the JSON messages exchanged with clients.
        /// </summary>
        private const string key_competition    = "competition";
        private const string key_info           = "info";
        private const string key_msgoptions     = "msgoptions";
        private const string key_new            = "new";
        private const string key_old            = "old";
        private const string key_racedel        = "racedel";
        private const string key_races          = "races";
        private const string key_skaterdel      = "skaterdel";
        private const string key_skaternum      = "skaternum";
        private const string key_skaters        = "skaters";

        private static CompServer instance;

        /// <summary>
        /// Address and Port are applied before Enabled, so CanEnable can already be true when a
        /// stored enabled state starts the server.
        /// </summary>
        private CompServer()
        {
            Server = new AsyncServer();

            string addr = Settings.Default.CompServerAddress;
            ServerAddresses addresses = new ServerAddresses(true, true);

            // A stored address is used only if it is still one of this machine's IPv4 or IPv6
            // addresses; otherwise it stays unset and the server cannot start.
            if (addresses.ContainsAddress(addr) != null)
            {
                Address = addr;
            }
            // A stored port of 0 becomes 19183; any other value is kept.
            Port = Settings.Default.CompServerPort == 0 ? PortDefault : Settings.Default.CompServerPort;
            Enabled = Settings.Default.CompServerEnabled;


            Server.ServerStarted += Server_ServerStarted;
            Server.ServerStopped += Server_ServerStopped;
            Server.ClientConnected += Server_ClientConnected;
            Server.ClientDisconnected += Server_ClientDisconnected;

            Server.MessageReceived += Server_MessageReceived;
        }

        private AsyncServer Server { get; set; }

        /// <summary>
        /// Reads the live server state. Setting true starts only a stopped server that has an
        /// address and port, setting false stops a running one, and each real change is saved to
        /// the settings.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return Server.IsRunning;
            }
            set
            {
                if (value)
                {
                    if (!Server.IsRunning && Server.CanEnable)
                    {
                        Server.Start();
                        OnPropertyChanged();
                        Settings.Default.CompServerEnabled = true;
                        Settings.Default.Save();
                    }
                }
                else
                {
                    if (Server.IsRunning)
                    {
                        Server.Stop();
                        OnPropertyChanged();
                        Settings.Default.CompServerEnabled = false;
                        Settings.Default.Save();
                    }
                }
            }
        }

        private IPAddress address;
        public string Address
        {
            get
            {
                // No address yet reads as an empty string rather than null.
                if (address == null)
                {
                    return "";
                }
                return address.ToString();
            }
            set
            {
                // Ignored while the server runs, in line with AsyncServer refusing endpoint
                // changes then.
                if (!Enabled)
                {
                    try
                    {
                        IPAddress addr = IPAddress.Parse(value);
                        // Only an address that really changed is pushed to the server and saved.
                        if (SetField(ref address, addr))
                        {
                            Server.Address = addr;
                            Settings.Default.CompServerAddress = value;
                            Settings.Default.Save();
                        }
                    }
                    catch
                    {
                        // Text that does not parse as an IP address leaves the old value and
                        // raises PropertyChanged, so bound views show the old value again.
                        OnPropertyChanged();
                    }
                }
            }
        }

        private int port;
        public int Port
        {
            get
            {
                return port;
            }
            set
            {
                // Like Address, the port is frozen while running, and only an actual change
                // reaches the server and the settings.
                if (!Enabled)
                {
                    if (SetField(ref port, value))
                    {
                        Server.Port = value;
                        Settings.Default.CompServerPort = value;
                        Settings.Default.Save();
                    }
                }
            }
        }

        /// <summary>
        /// One entry per connected endpoint, added and removed by the server's connect and
        /// disconnect events, with ClientCount notified alongside.
        /// </summary>
        private ObservableCollection<CompServClient> clients = new ObservableCollection<CompServClient>();
        public ObservableCollection<CompServClient> Clients
        {
            get
            {
                return clients;
            }
        }

        public int ClientCount
        {
            get
            {
                return Clients.Count;
            }
        }

        private Competition.Competition competition;
        public Competition.Competition Competition
        {
            get
            {
                return competition;
            }
            // Switching to another competition first detaches from the old one. A new non-null
            // competition is sent in full to every client and then followed for name, date and
            // track changes.
            set
            {
                if (competition != null && !Equals(competition, value))
                {
                    competition.PropertyChanged -= Competition_PropertyChanged;
                    Track = null;
                }

                if (SetField(ref competition, value))
                {
                    if (competition != null)
                    {
                        CompetitionTxAll();
                        competition.PropertyChanged += Competition_PropertyChanged;
                        Track = competition.Track;
                    }
                }
            }
        }

        private CompetitionTrack track;
        /// <summary>
        /// Followed separately because Location and Venue changes are raised by the track object,
        /// not by the competition.
        /// </summary>
        private CompetitionTrack Track
        {
            get
            {
                return track;
            }
            set
            {
                if (track != null)
                {
                    track.PropertyChanged -= Track_PropertyChanged;
                }

                if (SetField(ref track, value))
                {
                    if (track != null)
                    {
                        track.PropertyChanged += Track_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// The list entry is removed later, when the server reports the disconnect.
        /// </summary>
        public void ClientClose(string clientEndpoint)
        {
            Server.ClientDisconnect(clientEndpoint);
        }

        /// <summary>
        /// Single-item overloads wrap the value in a one-element list, so a single change goes out
        /// in the same array-based message as a batch.
        /// </summary>
        public void RaceUpdated(Race race)
        {
            RaceUpdated(new List<Race>() { race });
        }

        public void RaceUpdated(IEnumerable<Race> races)
        {
            RaceTxAll(races);
        }

        public void RaceDeleted(ushort id)
        {
            RaceDeleted(new List<ushort>() { id });
        }

        public void RaceDeleted(IEnumerable<ushort> ids)
        {
            RaceDeleteTxAll(ids);
        }

        /// <summary>
        /// Each tuple is (old number, new number); the change (12, 7) is sent as
        /// {"skaternum":[{"old":12,"new":7}]}.
        /// </summary>
        public void SkaterRenumber(Tuple<uint, uint> change)
        {
            SkaterRenumber(new List<Tuple<uint, uint>>() { change });
        }

        public void SkaterRenumber(IEnumerable<Tuple<uint, uint>> changes)
        {
            SkaterRenumberTxAll(changes);
        }

        public void SkaterUpdated(Participant skater)
        {
            SkaterUpdated(new List<Participant>() { skater });
        }

        public void SkaterUpdated(IEnumerable<Participant> skaters)
        {
            SkaterTxAll(skaters);
        }

        public void SkaterDeleted(uint id)
        {
            SkaterDeleted(new List<uint>() { id });
        }

        public void SkaterDeleted(IEnumerable<uint> ids)
        {
            SkaterDeleteTxAll(ids);
        }

        /// <summary>
        /// First client with that endpoint, or null when it is no longer listed.
        /// </summary>
        private CompServClient ClientFind(string clientEndpoint)
        {
            return Clients.Where(c => c.Endpoint.Equals(clientEndpoint)).FirstOrDefault();
        }


        private void ClientMessageHandle(CompServClient client, string message)
        {
            try
            {
                // Messages that are not JSON objects, or whose options cannot be read, are dropped
                // by the empty catch.
                JObject json = JObject.Parse(message);

                // Only msgoptions is acted on; any other property is ignored.
                if (json.ContainsKey(key_msgoptions))
                {
                    JObject options = JsonParser.GetObject(json, key_msgoptions, null, true);
                    ClientMessageOptionsHandle(client, options);
                }
            }
            catch
            { }
        }

        private void ClientMessageOptionsHandle(CompServClient client, JObject options)
        {
            // Each options message reassigns all three flags, each read with true as the fallback;
            // for example, {"msgoptions":{"races":false}} switches race messages off for this
            // client.
            client.SendCompInfo = JsonParser.GetBool(options, key_info, fallback: true);
            client.SendParticipants = JsonParser.GetBool(options, key_skaters, fallback: true);
            client.SendRaces = JsonParser.GetBool(options, key_races, fallback: true);
        }


        /// <summary>
        /// Sends the full competition under the competition key. Races are included only for
        /// clients that want races, and participants follow SendParticipants; SendCompInfo is not
        /// consulted here.
        /// </summary>
        private void CompetitionTx(CompServClient client)
        {
            if (Competition != null)
            {
                JObject json = new JObject(
                    new JProperty(key_competition,
                        JsonexCompetition.ToJson(Competition, client.SendRaces ? Competition.Races : null, client.SendParticipants
                    ))
                );

                Server.ClientSend(client.Endpoint, json.ToString(Formatting.None));
            }
        }

        private void CompetitionTxAll()
        {
            foreach (CompServClient client in Clients)
            {
                CompetitionTx(client);
            }
        }

        private void InfoTxAll()
        {
            if (Competition != null)
            {
                // Info-only form with no races or participants, sent without a wrapping key and
                // only to clients that have SendCompInfo set.
                string message = JsonexCompetition.ToJson(Competition, null, false).ToString(Formatting.None);
                ClientSendInfo(message);
            }
        }

        /// <summary>
        /// These three helpers broadcast one prepared message to each client whose matching flag is
        /// set.
        /// </summary>
        private void ClientSendInfo(string msg)
        {
            foreach (CompServClient client in Clients)
            {
                if (client.SendCompInfo)
                {
                    Server.ClientSend(client.Endpoint, msg);
                }
            }
        }

        private void ClientSendRace(string msg)
        {
            foreach (CompServClient client in Clients)
            {
                if (client.SendRaces)
                {
                    Server.ClientSend(client.Endpoint, msg);
                }
            }
        }

        private void ClientSendParticipant(string msg)
        {
            foreach (CompServClient client in Clients)
            {
                if (client.SendParticipants)
                {
                    Server.ClientSend(client.Endpoint, msg);
                }
            }
        }

        /// <summary>
        /// Sends {"races":[...]} to race subscribers; nothing is sent while no competition is set.
        /// </summary>
        private void RaceTxAll(IEnumerable<Race> races)
        {
            if (Competition != null)
            {
                JObject json = new JObject(
                    new JProperty(key_races, JsonexRaces.ToJson(races))
                );

                string message = json.ToString(Formatting.None);
                ClientSendRace(message);
            }
        }

        private void RaceDeleteTxAll(IEnumerable<ushort> ids)
        {
            if (Competition != null)
            {
                // Deleted races 3 and 5 go out as {"racedel":[3,5]}.
                JArray racearray = new JArray();
                foreach (ushort id in ids)
                {
                    racearray.Add(id);
                }

                JObject json = new JObject(new JProperty(key_racedel, racearray));

                string message = json.ToString(Formatting.None);
                ClientSendRace(message);
            }
        }

        private void SkaterRenumberTxAll(IEnumerable<Tuple<uint, uint>> changes)
        {
            if (Competition != null)
            {
                JArray changearray = new JArray();
                foreach (Tuple<uint, uint> change in changes)
                {
                    JObject onechange = new JObject
                    {
                        new JProperty(key_old, change.Item1),
                        new JProperty(key_new, change.Item2)
                    };
                    changearray.Add(onechange);
                }

                JObject json = new JObject(new JProperty(key_skaternum, changearray));

                string message = json.ToString(Formatting.None);
                ClientSendParticipant(message);
            }
        }

        private void SkaterTxAll(IEnumerable<Participant> skaters)
        {
            if (Competition != null)
            {
                JObject json = new JObject(
                    new JProperty(key_skaters, JsonexParticipants.ToJson(skaters))
                );

                string message = json.ToString(Formatting.None);
                ClientSendParticipant(message);
            }
        }

        private void SkaterDeleteTxAll(IEnumerable<uint> ids)
        {
            if (Competition != null)
            {
                // Same shape under skaterdel; deleting skater 101 sends {"skaterdel":[101]}.
                JArray skaterarray = new JArray();
                foreach (uint id in ids)
                {
                    skaterarray.Add(id);
                }

                JObject json = new JObject(new JProperty(key_skaterdel, skaterarray));

                string message = json.ToString(Formatting.None);
                ClientSendParticipant(message);
            }
        }


        /// <summary>
        /// Server start and stop are passed on as an Enabled change and as ServerStateChanged.
        /// </summary>
        private void Server_ServerStarted(AsyncServer sender)
        {
            OnPropertyChanged("Enabled");
            OnServerStateChanged(true);
        }

        private void Server_ServerStopped(AsyncServer sender)
        {
            OnPropertyChanged("Enabled");
            OnServerStateChanged(false);
        }

        /// <summary>
        /// The new client gets the whole competition immediately, with all flags still at their
        /// default true, before it can send any options.
        /// </summary>
        private void Server_ClientConnected(AsyncServer sender, string remoteEndpoint)
        {
            CompServClient client = new CompServClient(remoteEndpoint);
            Clients.Add(client);

            CompetitionTx(client);
            OnPropertyChanged("ClientCount");
        }

        /// <summary>
        /// An endpoint not in the list is ignored.
        /// </summary>
        private void Server_ClientDisconnected(AsyncServer sender, string remoteEndpoint)
        {
            CompServClient client = ClientFind(remoteEndpoint);
            if (client != null)
            {
                Clients.Remove(client);
                OnPropertyChanged("ClientCount");
            }
        }

        private void Server_MessageReceived(AsyncServer sender, string remoteEndpoint, string message)
        {
            CompServClient client = ClientFind(remoteEndpoint);
            if (client != null)
            {
                ClientMessageHandle(client, message);
            }
        }

        private void Competition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A replaced track is followed in place of the old one, and because "Track" is also in
            // the list below, clients receive fresh info.
            if (e.PropertyName.Equals("Track"))
            {
                Track = Competition.Track;
            }

            if (e.PropertyName.Equals("Name") ||
                e.PropertyName.Equals("StartDate") ||
                e.PropertyName.Equals("EndDate") ||
                e.PropertyName.Equals("Track"))
            {
                InfoTxAll();
            }
        }

        /// <summary>
        /// Location or Venue edits trigger the same info broadcast as competition name and date
        /// changes.
        /// </summary>
        private void Track_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Location") ||
                e.PropertyName.Equals("Venue"))
            {
                InfoTxAll();
            }
        }

        /// <summary>
        /// Lazy single instance: the first call builds the server and may start it from the stored
        /// settings.
        /// </summary>
        public static CompServer GetInstance()
        {
            if (instance == null)
            {
                instance = new CompServer();
            }
            return instance;
        }




        /// <summary>
        /// Raised with the new state after the server has actually started or stopped.
        /// </summary>
        public delegate void ServerStateChangedHandler(CompServer sender, bool isEnabled);
        public event ServerStateChangedHandler ServerStateChanged;
        private void OnServerStateChanged(bool isEnabled)
        {
            ServerStateChanged?.Invoke(this, isEnabled);
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Same change-only notification as in CompServClient; the bool result lets setters push to
        /// the server and settings only on a real change.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }
            return false;
        }
    }
}
