/*
 * Runs a TCP server that accepts up to MaxClients connections. Each line a client sends becomes a
 * MessageReceived event tagged with the client's remote endpoint string. Start creates and starts
 * a TcpListener, then ProcessConnections awaits, in one loop, the pending accept task together
 * with one task per client. Each client task reads lines until the peer closes, then completes
 * with its TcpClient so the loop can drop it from Clients. Stop disconnects every client and stops
 * the listener, and the loop ends once no tasks remain; Address and Port change only while
 * stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;

namespace Vitesse.Server
{
    class AsyncServer 
    {
        public delegate void ServerStateHandler(AsyncServer sender);
        public event ServerStateHandler ServerStarted;
        public event ServerStateHandler ServerStopped;
        public delegate void ClientConnectionHandler(AsyncServer sender, string remoteEndpoint);
        public event ClientConnectionHandler ClientConnected;
        public event ClientConnectionHandler ClientDisconnected;
        public delegate void MessageReceivedHandler(AsyncServer sender, string remoteEndpoint, string message);
        public event MessageReceivedHandler MessageReceived;

        /// <summary>
        /// A connection accepted while this many clients are registered is closed at once: with 5
        /// connected, the sixth is refused.
        /// </summary>
        public const int MaxClients = 5;

        /// <summary>
        /// Optional sink for timestamped log lines; while it is null, LogMessage does nothing.
        /// </summary>
        public Action<string> Logger { get; set; }

        public AsyncServer(IPAddress address = null, int port = 0)
        {
            Address = address;
            Port = port;
        }

        private IPAddress address;
        public IPAddress Address
        {
            get
            {
                return address;
            }
            set
            {
                if (!IsRunning)
                {
                    address = value;
                    Listener = null;    // new listener required
                }
                else
                {
                    LogMessage("Server address cannot be changed while server is running");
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
                if (!IsRunning)
                {
                    port = value;
                    Listener = null;    // new listener required
                }
                else
                {
                    LogMessage("Server port cannot be changed while server is running");
                }
            }
        }

        /// <summary>
        /// Created in Start when null, and set back to null by the Address and Port setters, so the
        /// next Start binds the new endpoint.
        /// </summary>
        private TcpListener Listener { get; set; }

        /// <summary>
        /// Registered connections keyed by remote endpoint string; ProcessClient adds entries, and
        /// ProcessConnections removes one when its client task finishes.
        /// </summary>
        private Dictionary<string, ClientConnection> Clients { get; set; } = new Dictionary<string, ClientConnection>();

        private Task<TcpClient> ListenerTask { get; set; }

        /// <summary>
        /// Everything the connection loop awaits: the current accept task plus one read task per
        /// client; the loop ends when this list is empty.
        /// </summary>
        private List<Task<TcpClient>> Tasks { get; set; } = new List<Task<TcpClient>>();

        public bool IsRunning { get; private set; }

        public bool CanEnable
        {
            get
            {
                // The constructor's defaults, a null Address or Port 0, keep Start from starting.
                return Address != null && Port != 0;
            }
        }

        /// <summary>
        /// Runs synchronously up to the first await that has to wait, so IsRunning is true and
        /// ServerStarted has been raised by the time the call returns. Any failure while starting
        /// or in the loop is logged and leads to Stop.
        /// </summary>
        public async void Start()
        {
            if (!IsRunning)
            {
                if (CanEnable)
                {
                    try
                    {
                        IsRunning = true;

                        if (Listener == null)
                        {
                            Listener = new TcpListener(Address, Port);
                        }
                        Listener.Start();

                        OnServerStarted();
                        await ProcessConnections();
                    }
                    catch (Exception ex)
                    {
                        LogMessage(ex.Message);
                        Stop();
                    }
                }
                else
                {
                    LogMessage("Server (" + Address + ":" + Port.ToString() + ") cannot be enabled");
                }
            }
            else
            {
                LogMessage("Server already running");
            }
        }

        private async Task ProcessConnections()
        {
            bool done = false;
            Listen();

            while (!done)
            {
                if (Tasks.Count == 0)
                {
                    done = true;
                }
                else
                {
                    // WhenAny yields whichever task finished first: a new connection from the
                    // accept task, or a client task that ended.
                    Task<TcpClient> task = await Task.WhenAny(Tasks);
                    if (task == ListenerTask)
                    {
                        // Once Stop has cleared IsRunning, the finished accept task is only
                        // removed and its Result left unread, so the list can drain to empty.
                        if (IsRunning)
                        {
                            if (Clients.Count < MaxClients)
                            {
                                Tasks.Add(ProcessClient(task.Result));
                            }
                            else
                            {
                                task.Result.Close();
                                LogMessage("Max clients exceeded");
                            }

                            // A fresh accept is started after every accepted connection, refused
                            // ones included, so the listener keeps taking calls.
                            Listen();
                        }
                        else
                        {
                            Tasks.Remove(ListenerTask);
                            ListenerTask = null;
                        }
                    }
                    else
                    {
                        // The finished client task returns its TcpClient, which is matched by
                        // reference to find its entry; break stops enumerating the dictionary
                        // right after removing from it.
                        foreach (ClientConnection ci in Clients.Values)
                        {
                            if (ci.Client == task.Result)
                            {
                                Clients.Remove(ci.RemoteEndpoint);
                                break;
                            }
                        }

                        Tasks.Remove(task);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the old accept task for a new one, so Tasks holds at most one accept task.
        /// </summary>
        private void Listen()
        {
            if (ListenerTask != null)
            {
                Tasks.Remove(ListenerTask);
            }
            ListenerTask = Listener.AcceptTcpClientAsync();
            Tasks.Add(ListenerTask);
        }

        /// <summary>
        /// Registers the connection, raises ClientConnected, then reads lines until ReadLineAsync
        /// returns null at end of stream. A clean close and a read error both raise
        /// ClientDisconnected and close the connection before the task completes with the original
        /// client.
        /// </summary>
        private async Task<TcpClient> ProcessClient(TcpClient client)
        {
            ClientConnection ci = new ClientConnection(client);
            // A new connection with the same endpoint string overwrites the earlier entry.
            Clients[ci.RemoteEndpoint] = ci;

            OnClientConnected(ci);
            
            try
            {
                while (true)
                {
                    string str = await ci.Reader.ReadLineAsync();
                    if (str == null)
                    {
                        break;
                    }
                    OnMessageReceived(ci, str);
                }

                OnClientDisconnected(ci);
                ci.Close();
            }
            catch (Exception ex)
            {
                LogMessage("client error: " + ex.Message, ci.RemoteEndpoint);
                OnClientDisconnected(ci);
                ci.Close();
            }

            return client;
        }

        /// <summary>
        /// Disconnecting the socket lets the pending read in ProcessClient end, and the cleanup
        /// happens there; an unknown endpoint or socket error is swallowed.
        /// </summary>
        public void ClientDisconnect(string endpoint)
        {
            try
            {
                Clients[endpoint].Client.Client.Disconnect(true);
            }
            catch
            { }
        }

        /// <summary>
        /// WriteLine adds the line terminator that the line-based reading expects. An unknown
        /// endpoint or a failed write is silently ignored.
        /// </summary>
        public void ClientSend(string endpoint, string txBuf)
        {
            try
            {
                Clients[endpoint].Writer.WriteLine(txBuf);
            }
            catch
            { }
        }

        public void Stop()
        {
            if (IsRunning)
            {
                IsRunning = false;
                // Works on a copy of the keys so the dictionary is not enumerated while clients
                // are being disconnected.
                List<string> endpoints = new List<string>(Clients.Keys);
                foreach (string endpoint in endpoints)
                {
                    ClientDisconnect(endpoint);
                }

                // Stopping the listener completes the pending accept task, which the loop then
                // removes because IsRunning is already false.
                Listener.Stop();
                OnServerStopped();
            }
            else
            {
                LogMessage("Server is not running");
            }
        }

        private void LogMessage(string message, string source = null)
        {
            if (Logger != null)
            {
                // Lines take the form "[timestamp]  (endpoint) message", and the endpoint part
                // appears only when a source is given.
                string txt = "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] ";
                if (source != null)
                {
                    txt += " (" + source + ") ";
                }
                txt += message;

                Logger(txt);
            }
        }

        private void OnServerStarted()
        {
            if (ServerStarted != null)
            {
                ServerStarted(this);
            }
            LogMessage("Server started");
        }

        private void OnServerStopped()
        {
            if (ServerStopped != null)
            {
                ServerStopped(this);
            }
            LogMessage("Server stopped");
        }

        private void OnClientConnected(ClientConnection client)
        {
            if (ClientConnected != null)
            {
                ClientConnected(this, client.RemoteEndpoint);
            }
            LogMessage("client connected", client.RemoteEndpoint);
        }

        private void OnClientDisconnected(ClientConnection client)
        {
            if (ClientDisconnected != null)
            {
                ClientDisconnected(this, client.RemoteEndpoint);
            }
            LogMessage("client disconnected", client.RemoteEndpoint);
        }

        private void OnMessageReceived(ClientConnection client, string message)
        {
            if (MessageReceived != null)
            {
                MessageReceived(this, client.RemoteEndpoint, message);
            }
        }
    }
}
