/*
 * Lobby screen for local network play. When shown, it starts networking unless a connection is
 * already up or in progress. While subscribed, it turns each network event into a HintEvent
 * carrying a short status string. SubscribeEvents and UnsubscribeEvents attach and detach the same
 * six handlers as a matched pair. Each handler builds a new HintEvent, sets this screen as Sender
 * and raises it on EventManager.Instance. Only the participant-added handler reads shared state:
 * it looks the participant up on NetworkManager.NetworkController and may write a name back onto
 * it.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Network;
using UnityEngine;

namespace BRIREVAN.Screens
{
    public class LANLanucherScreen : BRIREVAN.UI.Screen
    {
        //---------------------------------------------------
        protected override void OnEnable()
        {
            Log.Debug(string.Format("LANLanucherScreen.OnEnable() this={0}", this));
            base.OnEnable();

            INetworkController networkController = NetworkManager.NetworkController;
            // Skipping when Connected or Connecting keeps a re-shown screen from starting a second
            // server or client over a live or pending link; any other state starts networking
            // again.
            if (networkController.State != NetworkState.Connected && networkController.State != NetworkState.Connecting)
            {
                // In server mode the server starts first and this machine then joins it through
                // StartClient below, so the host is also a client; in any other mode only the
                // client starts.
                if (NetworkManager.Mode == NetworkMode.Server)
                {
                    networkController.StartServer();
                }
                networkController.StartClient();
            }
        }
        //---------------------------------------------------
        public override void SubscribeEvents()
        {
            // Each listener added here is removed in UnsubscribeEvents with the same handler, so a
            // handler added to one method but not the other stays registered after unsubscription.
            Events.AddListener<NetworkConnectedEvent>(OnNetworkConnected);
            Events.AddListener<NetworkDisconnectedEvent>(OnNetworkDisconnected);
            Events.AddListener<NetworkSyncEvent>(OnNetworkSync);
            Events.AddListener<NetworkParticipantAddedEvent>(OnNetworkParticipantAdded);
            Events.AddListener<NetworkParticipantDisconnectedEvent>(OnNetworkParticipantDisconnected);
            Events.AddListener<NetworkParticipantReadyEvent>(OnNetworkParticipantReady);
        }
        //---------------------------------------------------
        public override void UnsubscribeEvents()
        {
            Events.RemoveListener<NetworkConnectedEvent>(OnNetworkConnected);
            Events.RemoveListener<NetworkDisconnectedEvent>(OnNetworkDisconnected);
            Events.RemoveListener<NetworkSyncEvent>(OnNetworkSync);
            Events.RemoveListener<NetworkParticipantAddedEvent>(OnNetworkParticipantAdded);
            Events.RemoveListener<NetworkParticipantDisconnectedEvent>(OnNetworkParticipantDisconnected);
            Events.RemoveListener<NetworkParticipantReadyEvent>(OnNetworkParticipantReady);
        }
        //---------------------------------------------------
        // Called when event NetworkConnected raised, we fill our Text UI with the content of the event.
        protected virtual void OnNetworkConnected(NetworkConnectedEvent e)
        {
            string s = "Connected";

            // The status is not written to any text here; it leaves the screen as a HintEvent
            // raised on EventManager.Instance with this screen as Sender.
            HintEvent evt = new HintEvent();
            evt.Sender = this;
            evt.Hint = s;
            EventManager.Instance.Raise(evt);
        }
        //---------------------------------------------------
        /// <summary>
        /// NetworkDisconnectedEvent raised, we fill our Text UI with the content of the event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnNetworkDisconnected(NetworkDisconnectedEvent e)
        {
            string s = "Disconnected";


            HintEvent evt = new HintEvent();
            evt.Sender = this;
            evt.Hint = s;
            EventManager.Instance.Raise(evt);
        }
        //---------------------------------------------------
        /// <summary>
        /// Called when event NetworkSync raised
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnNetworkSync(NetworkSyncEvent e)
        {
            string s = "Syncing";


            HintEvent evt = new HintEvent();
            evt.Sender = this;
            evt.Hint = s;
            EventManager.Instance.Raise(evt);
        }
        //---------------------------------------------------
        /// <summary>
        /// Called when event NetworkParticipantAdded raised
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnNetworkParticipantAdded(NetworkParticipantAddedEvent e)
        {
            // Both parts start empty so the hint still forms for an unknown participant id, giving
            // " connected []".
            string ip = string.Empty;
            string name = string.Empty;
            NetworkParticipant participant = NetworkManager.NetworkController.FindParticipant(e.ParticipantId);
            if(participant != null)
            {
                ip = participant.IPAddress;
                name = participant.Name; ;
                // An empty name falls back to the campaign builder's player whose Id equals the
                // participant's PlayerId. The found name is written back to the participant, so
                // later lookups already carry it. If no player matches, the name stays empty.
                if(string.IsNullOrEmpty(name))
                {
                    var meta = BRIREVAN.Campaigns.CampaignFactory.Builder.Players.Find((p) => p.Id == participant.PlayerId);
                    if (meta != null)
                    {
                        name = meta.Name;
                        participant.Name = name;
                    }
                }
            }

            // The name comes first, then the word connected, then the IP address in square
            // brackets.
            string hint = string.Format("{0} connected [{1}]", name, ip);

            HintEvent evt = new HintEvent();
            evt.Sender = this;
            evt.Hint = hint;
            EventManager.Instance.Raise(evt);
        }
        //---------------------------------------------------
        /// <summary>
        /// Called when event NetworkParticipantDisconnected raised
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnNetworkParticipantDisconnected(NetworkParticipantDisconnectedEvent e)
        {
            // This handler does not look up who left, so the hint is the same for every
            // participant.
            string s = "Participant disconnected";


            HintEvent evt = new HintEvent();
            evt.Sender = this;
            evt.Hint = s;
            EventManager.Instance.Raise(evt);

        }
        //---------------------------------------------------
        /// <summary>
        /// Called when event NetworkParticipantReady raised
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnNetworkParticipantReady(NetworkParticipantReadyEvent e)
        {
            string s = "Participant ready";

            HintEvent evt = new HintEvent();
            evt.Sender = this;
            evt.Hint = s;
            EventManager.Instance.Raise(evt);

        }
    }
}
