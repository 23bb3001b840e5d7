/*
 * Bundles an accepted TcpClient with its remote endpoint string, which AsyncServer uses as the
 * client's key, and a reader and writer sharing one network stream.
 */
using System.IO;
using System.Net.Sockets;

namespace Vitesse.Server
{
    class ClientConnection
    {
        public TcpClient Client { get; private set; }
        public string RemoteEndpoint { get; private set; }
        public StreamReader Reader { get; private set; }
        public StreamWriter Writer { get; private set; }
        private NetworkStream NetStream { get; set; }

        public ClientConnection(TcpClient client)
        {
            Client = client;
            // Captured once, so the key stays available even after the socket disconnects.
            RemoteEndpoint = client.Client.RemoteEndPoint.ToString();
            NetStream = Client.GetStream();
            Reader = new StreamReader(NetStream);
            Writer = new StreamWriter(NetStream);
            // AutoFlush sends each WriteLine immediately instead of waiting for the buffer to
            // fill.
            Writer.AutoFlush = true;
        }

        public void Close()
        {
            if (Reader != null)
            {
                Reader.Close();
            }
            if (Writer != null)
            {
                Writer.Close();
            }
            if (NetStream != null)
            {
                NetStream.Close();
            }

            if (Client.Connected)
            {
                Client.Close();
            }
        }
    }
}
