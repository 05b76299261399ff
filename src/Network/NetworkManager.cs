/*
 * Acts as the scene-wide entry point to networking. In Awake it creates one UnityNetworkController
 * as a child object. It exposes that controller's state, a mode that prefers the live controller
 * status over a stored value, and an ownership test for players. Other code reaches it through
 * Instance, which finds the scene component and caches it on first use.
 */
using BRIREVAN.Players;
using UnityEngine;

namespace BRIREVAN.Network
{
    // A single instance of NetworkController is created by the NetworkManager when it is created.

    public class NetworkManager : BehaviourBase
    {
        NetworkMode mode;
        private static NetworkManager instance = null;
        public INetworkController NetworkController { get; set; }
        /// <summary>
        /// Server is checked first, so a process running both a server and a local client reports
        /// Server. The stored mode is returned only when neither is active.
        /// </summary>
        public NetworkMode Mode
        {
            get
            {
                if (NetworkController.IsServer)
                    return NetworkMode.Server;
                if (NetworkController.IsClient)
                    return NetworkMode.Client;
                return mode;
            }
            set
            {
                mode = value;
            }
        }
        public NetworkState State { get { return NetworkController.State; } }

        public static NetworkManager Instance
        {
            get
            {
                // The lookup runs only while nothing is cached. A null result is not cached, so
                // the next read searches again.
                if (instance == null)
                {
                    Log.Debug("NetworkManager.Instance.get looking for object");
                    instance = (NetworkManager)FindObjectOfType(typeof(NetworkManager));
                    if (instance == null)
                        Log.Debug("NetworkManager.Instance.get object not found, is it attached to the scene?");
                }
                return instance;
            }
        }

        protected void Awake()
        {
            Log.Debug("NetworkManager.Awake()", gameObject);

            Mode = NetworkMode.None;

            // C# components must be attached to the scene before Awake() is called.

            GameObject networkController = new GameObject("NetworkController") { transform = { parent = transform } };
            NetworkController = networkController.AddComponent<Unity.UnityNetworkController>();
        }

        protected void OnEnable()
        {
            Log.Debug("NetworkManager.OnEnable()", gameObject);
        }

        public bool IsOwner(IPlayer player)
        {
            // Offline (no mode, or not yet Connected), every player counts as owned, so local play
            // needs no participant.
            if (Mode == NetworkMode.None || 
                State != NetworkState.Connected)
            {
                return true;
            }

            if (NetworkController.Participant == null)
            {
                Log.Error("NetworkManager.IsOwner() NetworkParticipant is null, returning false");
                return false;
            }

            // On the server, local players are always owned. Otherwise ownership is a player id
            // match: for example, Participant.PlayerId "P2" owns the player whose Id is "P2".
            if (Mode == NetworkMode.Server && player.Kind == PlayerKind.Local)
                return true;

            return NetworkController.Participant.PlayerId == player.Id;
        }

        public override string ToString()
        {
            return string.Format("{0}, State {1}, Mode {2}, NetworkController.Participant {3}", base.ToString(), State, Mode, NetworkController.Participant);
        }
    }
}
