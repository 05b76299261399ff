/*
 * Implements NetworkController over UNet. It creates Server and Client components as child objects
 * on demand and passes start, send and disconnect calls to them. Initialize, called from the base
 * OnEnable, resets state and creates a UnityNetworkManager child with its HUD hidden. Hosting
 * means calling StartServer and then StartClient; the client then connects through the in-process
 * local server. IsServer and IsClient come from the children's live connection status.
 */
using FullSerializer;
using UnityEngine;
using UnityEngine.Networking;

namespace BRIREVAN.Network.Unity
{
    public class UnityNetworkController : NetworkController
    {
        Client client;
        Server server;
        UnityEngine.Networking.NetworkManager unityNetworkManager;
        NetworkManagerHUD unityNetworkManagerHUD;

        public UnityNetworkController()
        { }

        public override void Initialize()
        {
            Log.Debug("UnityNetworkController.Initialize()");
            State = NetworkState.None;
            Participants.Clear();
            Participant = null;

            // The guard keeps repeated Initialize calls from creating more manager objects.
            // Address and port are copied only at creation, so later changes to ServerAddress or
            // Port do not reach it.
            if (unityNetworkManager == null)
            {
                GameObject networkManager = new GameObject("UnityNetworkManager") { transform = { parent = transform } };
                unityNetworkManager = networkManager.AddComponent<UnityNetworkManager>();
                unityNetworkManager.networkAddress = ServerAddress;
                unityNetworkManager.networkPort = Port;
                unityNetworkManagerHUD = networkManager.AddComponent<NetworkManagerHUD>();
                unityNetworkManagerHUD.showGUI = false;
            }
        }

        public override void SubscribeEvents()
        {
            Log.Debug("UnityNetworkController.SubscribeEvents()");
            base.SubscribeEvents();
        }
        public override void UnsubscribeEvents()
        {
            Log.Debug("UnityNetworkController.UnsubscribeEvents()");
            base.UnsubscribeEvents();
        }

        public override void StartServer()
        {
            Log.Debug("UnityNetworkController.StartServer() this={0}", this, gameObject);

            // Set before Listen. State becomes Connected only when a NetworkConnectedEvent
            // arrives.
            State = NetworkState.Connecting;

            if (server == null)
            {
                var serverObj = new GameObject("Server");
                server = serverObj.AddComponent<Server>();
                serverObj.transform.parent = transform;
            }

            // Listens on Port with a limit of 2 connections. A failed Listen only logs and leaves
            // State at Connecting.
            if (!server.Listen(Port, 2))
            {
                Log.Error("UnityNetworkController.StartServer() failed");
            }
        }

        public override void StartClient()
        {
            Log.Debug("UnityNetworkController.StartClient() this={0}", this, gameObject);

            if (State != NetworkState.Connecting)
            {
                State = NetworkState.Connecting;
            }

            if (client == null)
            {
                var clientObj = new GameObject("Client");
                client = clientObj.AddComponent<Client>();
                clientObj.transform.parent = transform;
            }

            // With a server active in this process, the client connects through
            // ClientScene.ConnectLocalServer instead of over the network address.
            if (NetworkServer.active)
            {
                client.Connect(ServerAddress, Port, ClientScene.ConnectLocalServer());
            }
            else
            {
                client.Connect(ServerAddress, Port);
            }
        }

        public override void Disconnect()
        {
            Log.Debug("UnityNetworkController.Disconnect()", gameObject);
            if (client != null)
            {
                client.Disconnect();
            }
            if (server != null)
            {
                server.Shutdown();
            }
        }

        public override void SendToServer(NetworkEvent e)
        {
            Log.Debug("UnityNetworkController.SendToServer(e: {0})", e, gameObject);
            // Participant must be set before this is called, which happens on the first
            // participant event, because e.From reads its Id.
            if (client != null)
            {
                e.From = Participant.Id;
                client.Send(e);
            }
            else
            {
                Log.Debug("UnityNetworkController.SendToServer(e: {0}) failed, client is null", e, gameObject);
            }
        }

        /// <summary>
        /// A null participant broadcasts to all connections.
        /// </summary>
        public override void SendToParticipant(NetworkEvent e, NetworkParticipant participant = null)
        {
            Log.Debug("UnityNetworkController.SendToParticipant(e: {0}, participant: {1})", e, participant, gameObject);
            if (server != null)
            {
                server.Send(e, participant);
            }
            else
            {
                Log.Error("UnityNetworkController.SendToClient(e: {0}) failed, server is null", e, gameObject);
            }
        }

        /// <summary>
        /// Looks up a legacy UnityEngine.Network player by its string form. On the server, asking
        /// for the server's own player returns false. When nothing matches, player stays a default
        /// NetworkPlayer and the result is false.
        /// </summary>
        bool FindPlayer(string id, out NetworkPlayer player)
        {
            player = new NetworkPlayer();

            if (IsServer)
            {
                if (UnityEngine.Network.player.ToString() == id)
                {
                    Log.Error("UnityNetworkController.FindPlayer(id: {0}, out player: {1}) attempt to find the server player from the server will not work", id, player);
                    return false;
                }
            }

            foreach (var p in UnityEngine.Network.connections)
            {
                if (p.ToString() == id)
                {
                    player = p;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Both getters return false until the matching child exists and reports an active
        /// connection.
        /// </summary>
        protected override bool GetIsServer()
        {
            return server != null && server.IsConnected;
        }

        protected override bool GetIsClient()
        {
            return client != null && client.IsConnected;
        }
    }
}
