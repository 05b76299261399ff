/*
 * Runs the UNet NetworkServer side. Listen registers handlers and configures the same three
 * channels as the client. Incoming control messages are decoded, stamped with the sender's
 * connection id and raised on the event bus. Connections maps a generated player id such as "P1"
 * to its NetworkConnection. On connect and disconnect the server broadcasts participant events
 * itself, which is how participants become known. Send either targets one participant's
 * connection, looked up by PlayerId, or broadcasts to every connection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

namespace BRIREVAN.Network.Unity
{
    public class Server : BehaviourBase
    {
        /// <summary>
        /// Keys are the player ids made in OnConnect, not connection ids; Send and OnDisconnect
        /// both rely on this.
        /// </summary>
        Dictionary<string, NetworkConnection> Connections = new Dictionary<string, NetworkConnection>();

        public bool IsConnected { get { return GetIsConnected(); } }

        public Server()
        {
        }

        public bool Listen(int port, int maxConnections = 2)
        {
            Log.Debug("Network.Unity.Server.Listen(port: {0})", port, gameObject);
            // NetworkServer is static and process-wide. A second Listen while one is active
            // returns false and leaves the first server running.
            if (NetworkServer.active)
            {
                Log.Error("Network.Unity.Server.Listen(port: {0}) server already started", port, gameObject);
                return false;
            }

            // The map is cleared and the handlers registered before Configure and Listen, so no
            // callback can arrive into stale state.
            Connections.Clear();
            NetworkServer.RegisterHandler(MsgType.Connect, OnConnect);
            NetworkServer.RegisterHandler(MsgType.Disconnect, OnDisconnect);
            NetworkServer.RegisterHandler(MsgType.Error, OnError);
            NetworkServer.RegisterHandler(Protocol.Control, OnMessage);

            var connectionConfig = new ConnectionConfig();
            connectionConfig.AddChannel(QosType.Reliable);
            connectionConfig.AddChannel(QosType.Unreliable);
            connectionConfig.AddChannel(QosType.ReliableFragmented);
            // maxConnections sets how many connections the topology accepts.
            var hostTopology = new HostTopology(connectionConfig, maxConnections);

            NetworkServer.Configure(hostTopology);
            return NetworkServer.Listen(port);
        }

        public void Shutdown()
        {
            Log.Debug("Network.Unity.Server.Shutdown()");
            if (NetworkServer.active)
            {
                NetworkServer.Shutdown();
            }
        }

        public void Send(NetworkEvent e, NetworkParticipant networkParticipant = null)
        {
            Log.Verbose("Network.Unity.Server.Send(e: {0}, networkParticipant: {1})", e, networkParticipant, gameObject);
            NetworkConnection networkConnection = null;
            // A null participant means broadcast. A participant whose PlayerId has no stored
            // connection gets an error logged and nothing sent.
            if (networkParticipant != null)
            {
                if (Connections.ContainsKey(networkParticipant.PlayerId))
                {
                    networkConnection = Connections[networkParticipant.PlayerId];
                }
                else
                {
                    Log.Error("Network.Unity.Server.Send(e: {0}, networkParticipant: {1}) unable to find Connection for participant", e, networkParticipant, gameObject);
                    return;
                }
            }
            string json = BRIREVAN.Serializers.JsonSerializer.Serialize<NetworkEvent>(e, false);
            string message = Zip.CompressString(json);
            var msg = new ControlMessage { message = message };

            var channel = Protocol.Channels.Reliable;
            // Same rule as the client: a compressed length above MaxMessageLength selects the
            // fragmented channel.
            if (message.Length > Protocol.MaxMessageLength)
                channel = Protocol.Channels.ReliableFragmented;

            if (networkConnection != null)
            {
                Log.Debug("Network.Unity.Server.Send(e: {0}) SendByChannel: json.Length {1}, message.Length {2}, networkConnection {3}, channel {4}", e, json.Length, message.Length, networkConnection, channel);
                networkConnection.SendByChannel(Protocol.Control, msg, (int)channel);
            }
            else
            {
                Log.Debug("Network.Unity.Server.Send(e: {0}) SendByChannelToAll: json.Length {1}, message.Length {2}, networkConnection {3}, channel {4}", e, json.Length, message.Length, networkConnection, channel);
                NetworkServer.SendByChannelToAll(Protocol.Control, msg, (int)channel);
            }
        }

        void OnMessage(NetworkMessage msg)
        {
            Log.Debug("Network.Unity.Server.OnMessage(msg: {0})", msg.Inspect(), gameObject);
            var controlMessage = msg.ReadMessage<ControlMessage>();
            string message = Zip.DecompressString(controlMessage.message);

            var e = BRIREVAN.Serializers.JsonSerializer.Deserialize<NetworkEvent>(message);
            // A message that fails to deserialize is dropped without a log. Below, any From the
            // sender set is replaced by the connection id string, the same form as
            // NetworkParticipant.Id.
            if (e == null)
                return;

            // Participant connect/disconnect events originate only from this server.
            if (e is NetworkParticipantConnectedEvent || e is NetworkParticipantDisconnectedEvent)
            {
                Log.Error("Network.Unity.Server.OnMessage(msg: {0}) ignoring participant event from connection", msg.Inspect(), gameObject);
                return;
            }

            // The sender is the participant bound to the connection the message arrived on.
            e.From = msg.conn.connectionId.ToString();
            Log.Debug("Network.Unity.Server.OnMessage() decoded message, e {0}, json.Length {1}", e, message.Length);
            Events.Raise(e);
        }

        void OnConnect(NetworkMessage msg)
        {
            Log.Debug("Network.Unity.Server.OnConnect(msg: {0})", msg.Inspect(), gameObject);
            // count is only the starting point for the id. Example: with P1 and P3 present and P2
            // gone, count 2 gives "P3", which is taken, so count becomes 3 and the id is "P4".
            int count = Connections.Count;
            // Ids are numbered from the current count, skipping ids still in use. For example, with
            // 2 connections the next one becomes "P3".
            string playerId = string.Format("P{0}", (count + 1).ToString());
            while (Connections.ContainsKey(playerId))
                playerId = string.Format("P{0}", (++count + 1).ToString());

            // Send the connected event to all clients, so they get updated participant lists.
            Send(new NetworkParticipantConnectedEvent { ConnectionId = msg.conn.connectionId.ToString(), Address = msg.conn.address, PlayerId = playerId });

            // Stored after the broadcast, so the mapping exists for any later Send to this
            // participant.
            Connections[playerId] = msg.conn;
        }

        void OnDisconnect(NetworkMessage msg)
        {
            Log.Debug("Network.Unity.Server.OnDisconnect(msg: {0})", msg.Inspect());
            // FirstOrDefault returns a pair with a null Key when the connection is unknown. In
            // that case nothing is removed, the event is still broadcast, and it carries a null
            // PlayerId.
            var pair = Connections.FirstOrDefault(c => c.Value == msg.conn);

            if (pair.Key != null)
                Connections.Remove(pair.Key);

            Send(new NetworkParticipantDisconnectedEvent { ConnectionId = msg.conn.connectionId.ToString(), PlayerId = pair.Key });
        }

        void OnError(NetworkMessage msg)
        {
            Log.Error("Network.Unity.Server.OnError(msg: {0})", msg.Inspect());
        }

        protected bool GetIsConnected()
        {
            // Reports whether the static NetworkServer is active, whether or not this component's
            // Listen started it.
            return NetworkServer.active;
        }
    }
}
