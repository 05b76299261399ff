/*
 * Wraps a UNet NetworkClient that sends and receives NetworkEvent objects as compressed JSON
 * strings inside one custom message type. Connect registers the handlers and configures three
 * channels before connecting. Incoming control messages are decompressed, deserialized and raised
 * on the event bus. Connect and disconnect callbacks become NetworkConnectedEvent and
 * NetworkDisconnectedEvent. Server.cs uses the same Protocol values, channel order and
 * ControlMessage format, so both ends must change together. The extension methods give
 * null-tolerant log text for clients and messages.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace BRIREVAN.Network.Unity
{
    public class Client : BehaviourBase
    {
        NetworkClient client;

        public bool IsConnected { get { return GetIsConnected(); } }

        public Client()
        {
        }

        /// <summary>
        /// When networkClient is given, it is reused; UnityNetworkController passes the local
        /// client from ClientScene.ConnectLocalServer when hosting. Otherwise a new NetworkClient
        /// is created.
        /// </summary>
        public void Connect(string host, int port, NetworkClient networkClient = null)
        {
            Log.Debug("Network.Unity.Client.Connect(host: {0}, port: {1}, networkClient: {2})", host, port, networkClient.Inspect(), gameObject);
            if (networkClient == null)
            {
                client = new NetworkClient();
                Log.Debug("Network.Unity.Client.Connect(host: {0}, port: {1}, networkClient: {2}) created new client {3}", host, port, networkClient.Inspect(), client.Inspect(), gameObject);
            }
            else
            {
                client = networkClient;
            }

            client.RegisterHandler(MsgType.Connect, OnConnect);
            client.RegisterHandler(MsgType.Disconnect, OnDisconnect);
            client.RegisterHandler(MsgType.Error, OnError);
            client.RegisterHandler(Protocol.Control, OnMessage);

            var connectionConfig = new ConnectionConfig();
            // Channels are added in the order of Protocol.Channels, so the enum's integer values
            // 0, 1 and 2 are the channel indexes later passed to SendByChannel. Reordering either
            // side breaks sending.
            connectionConfig.AddChannel(QosType.Reliable);
            connectionConfig.AddChannel(QosType.Unreliable);
            connectionConfig.AddChannel(QosType.ReliableFragmented);
            // The topology allows one connection, the link to the server.
            var hostTopology = new HostTopology(connectionConfig, 1);

            client.Configure(hostTopology);
            Log.Debug("Network.Unity.Client.Connect() configured client {0}", client.Inspect(), gameObject);

            // A client that is already connected, such as a local one, is not connected again.
            if (!client.isConnected)
            {
                client.Connect(host, port);
            }
        }

        public void Send(NetworkEvent e)
        {
            Log.Debug("Unity.Client.Send(e: {0})", e, gameObject);

            string json = BRIREVAN.Serializers.JsonSerializer.Serialize<NetworkEvent>(e, false);
            string message = Zip.CompressString(json);
            var msg = new ControlMessage { message = message };

            var channel = Protocol.Channels.Reliable;
            // The length checked is that of the compressed string, not the JSON. Example: a
            // compressed message of 1500 characters exceeds 1200 and goes on ReliableFragmented,
            // while 800 characters stays on Reliable.
            if (message.Length > Protocol.MaxMessageLength)
                channel = Protocol.Channels.ReliableFragmented;

            Log.Debug("Network.Unity.Client.Send() json.Length {0}, message.Length {1}, channel {2}, client {3}", json.Length, message.Length, channel, client.Inspect());
            client.SendByChannel(Protocol.Control, msg, (int)channel);
        }

        void OnMessage(NetworkMessage msg)
        {
            Log.Verbose("Network.Unity.Client.OnMessage(msg: {0})", msg.Inspect(), gameObject);
            // Undoes Send in reverse order: read the string, decompress it, then deserialize.
            var controlMessage = msg.ReadMessage<ControlMessage>();
            string message = Zip.DecompressString(controlMessage.message);

            var e = BRIREVAN.Serializers.JsonSerializer.Deserialize<NetworkEvent>(message);
            Log.Debug("Network.Unity.Client.OnMessage() raising decoded message, e {0}, json.Length {1}", e, message.Length);
            Events.Raise(e);
        }

        public void Disconnect()
        {
            Log.Debug("Network.Unity.Client.Disconnect()", gameObject);
            // client is set to null before the event is raised. A second call, such as
            // OnDisconnect after a manual disconnect, then finds null and raises no further event.
            if (client != null)
            {
                if (client.isConnected)
                {
                    client.Disconnect();
                    client.Shutdown();
                }
                client = null;
                Events.Raise(new NetworkDisconnectedEvent());
            }
        }

        void OnConnect(NetworkMessage msg)
        {
            Log.Debug("Network.Unity.Client.OnConnect(msg: {0}) client {1}", msg.Inspect(), client.Inspect(), gameObject);
            Events.Raise(new NetworkConnectedEvent());
        }

        void OnDisconnect(NetworkMessage msg)
        {
            Log.Debug("Network.Unity.Client.OnDisconnect(msg: {0}) client {1}", msg.Inspect(), client.Inspect(), gameObject);
            Disconnect();
        }

        void OnError(NetworkMessage msg)
        {
            Log.Error("Network.Unity.Client.OnError(msg: {0}) client {1}", msg.Inspect(), client.Inspect(), gameObject);
        }

        protected bool GetIsConnected()
        {
            return client != null && client.isConnected;
        }
    }

    public static class NetworkClientExtension
    {
        /// <summary>
        /// Returns null for a null client, so log calls can pass a client that does not exist yet.
        /// </summary>
        public static string Inspect(this NetworkClient client)
        {
            if (client == null)
                return null;
            int count = NetworkClient.allClients != null ? NetworkClient.allClients.Count : 0;
            return string.Format("NetworkClient allClients.Count {0}, isConnected {1}, connection {2}", count, client.isConnected, client.connection);
        }
    }

    public static class NetworkMessageExtension
    {
        public static string Inspect(this NetworkMessage msg)
        {
            if (msg == null)
                return null;

            // Prints "Control" for the custom type and the numeric id for any other type.
            var msgType = msg.msgType == Protocol.Control ? "Control" : msg.msgType.ToString();
            return string.Format("msgType {0}, conn {1}", msgType, msg.conn);
        }
    }

    public class Protocol
    {
        // The MTU is dependent on the network, so the 1200 used should be examined and possibly tuned for the runtime environment.
        public const short MaxMessageLength = 1200;

        /// <summary>
        /// Message type id that both Client and Server register for ControlMessage.
        /// </summary>
        public const short Control = 100;

        public enum Channels
        {
            Reliable,
            Unreliable,
            ReliableFragmented
        }
    }

    public class ControlMessage : MessageBase
    {
        public string message;

        /// <summary>
        /// Serialize and Deserialize each handle exactly one string and must stay symmetric.
        /// </summary>
        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(message);
        }

        public override void Deserialize(NetworkReader reader)
        {
            message = reader.ReadString();
        }
    }
}
