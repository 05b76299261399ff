/*
 * Keeps the shared network bookkeeping (connection state, server address and port, and the list of
 * connected participants) and leaves transport to subclasses through abstract start, send and
 * disconnect methods. OnEnable resets every setting to its default and then calls the subclass's
 * Initialize, so the participant list exists before Initialize touches it. Connection and
 * participant events raised on the event bus drive the state. Connected and disconnected events
 * set State. Participant events add or remove list entries and raise added or removed events that
 * carry the participant's Id. The first participant added while none is held becomes the local
 * Participant.
 */
using System;
using System.Collections.Generic;
using BRIREVAN.Events;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Network
{
    public abstract class NetworkController : BRIREVAN.Events.EventHandler, INetworkController
    {
        public string ServerAddress { get; set; }
        public int Port { get; set; }
        public int MaxConnections { get; set; }
        public string Password { get; set; }
        public NetworkState State { get; protected set; }
        /// <summary>
        /// IsClient and IsServer are not stored; each read asks the subclass's GetIsClient or
        /// GetIsServer.
        /// </summary>
        public bool IsClient { get { return GetIsClient(); } }
        public bool IsServer { get { return GetIsServer(); } }
        public NetworkParticipant Participant { get; set; }
        public List<NetworkParticipant> Participants { get; set; }

        protected NetworkController()
        { }

        public abstract void Initialize();
        public abstract void StartServer();
        public abstract void StartClient();
        public abstract void Disconnect();

        /// <summary>
        /// Linear search that compares Id by ordinary string equality and returns null when nothing
        /// matches. Participants must already exist, which OnEnable ensures.
        /// </summary>
        public NetworkParticipant FindParticipant(string id)
        {
            foreach (NetworkParticipant participant in Participants)
            {
                if (participant.Id == id)
                    return participant;
            }
            return null;
        }

        public abstract void SendToServer(NetworkEvent e);
        public abstract void SendToParticipant(NetworkEvent e, NetworkParticipant participant = null);

        protected override void OnEnable()
        {
            Log.Debug("NetworkController.OnEnable()");
            base.OnEnable();
            // Created here, ahead of the Initialize call at the end of this method, because the
            // subclass's Initialize clears this list.
            Participants = new List<NetworkParticipant>();
            Participant = null;
            ServerAddress = "127.0.0.1";
            Port = 25525;
            MaxConnections = 1;
            Password = string.Empty;
            State = NetworkState.None;
            // Must stay last so the subclass sees the defaults set above.
            Initialize();
        }

        public override void SubscribeEvents()
        {
            Log.Debug("NetworkController.SubscribeEvents()");
            // Each AddListener here has a matching RemoveListener in UnsubscribeEvents. Keep the
            // two lists in step, or a handler stays registered.
            Events.AddListener<NetworkConnectedEvent>(OnNetworkConnected);
            Events.AddListener<NetworkDisconnectedEvent>(OnNetworkDisconnected);
            Events.AddListener<NetworkParticipantConnectedEvent>(OnNetworkParticipantConnected);
            Events.AddListener<NetworkParticipantDisconnectedEvent>(OnNetworkParticipantDisconnected);
        }
        public override void UnsubscribeEvents()
        {
            Log.Debug("NetworkController.UnsubscribeEvents()");
            Events.RemoveListener<NetworkConnectedEvent>(OnNetworkConnected);
            Events.RemoveListener<NetworkDisconnectedEvent>(OnNetworkDisconnected);
            Events.RemoveListener<NetworkParticipantConnectedEvent>(OnNetworkParticipantConnected);
            Events.RemoveListener<NetworkParticipantDisconnectedEvent>(OnNetworkParticipantDisconnected);
        }

        protected virtual void OnNetworkConnected(NetworkConnectedEvent e)
        {
            Log.Debug("NetworkController.OnNetworkConnected({0})", e);
            State = NetworkState.Connected;
        }

        protected virtual void OnNetworkDisconnected(NetworkDisconnectedEvent e)
        {
            Log.Debug("NetworkController.OnNetworkDisconnected({0})", e);
            State = NetworkState.Disconnected;
            // Clearing the local participant lets the first participant event after a reconnect
            // set it again.
            Participant = null;
        }

        protected virtual void OnNetworkParticipantConnected(NetworkParticipantConnectedEvent e)
        {
            Log.Verbose("NetworkController.OnNetworkParticipantConnected({0})", e);
            NetworkParticipant participant = new NetworkParticipant
            {
                Id = e.ConnectionId.ToString(),
                PlayerId = e.PlayerId,
                IPAddress = e.Address
            };
            Log.Debug("NetworkController.OnNetworkParticipantConnected({0}) adding participant={1}", e, participant);
            Participants.Add(participant);

            // Only the first participant added while Participant is null becomes the local one;
            // later ones only join the list.
            if (Participant == null)
            {
                Log.Debug("NetworkController.OnNetworkParticipantConnected() setting local Participant={0}", participant);
                Participant = participant;
            }
            Events.Raise(new NetworkParticipantAddedEvent { ParticipantId = participant.Id });
        }

        protected virtual void OnNetworkParticipantDisconnected(NetworkParticipantDisconnectedEvent e)
        {
            Log.Debug("NetworkController.OnNetworkParticipantDisconnected({0})", e);
            // Matches each entry's Id against the event's ConnectionId string. The break right
            // after Remove is required, because continuing the foreach after changing the list
            // would throw on the enumerator's next step. If no entry matches, nothing is removed
            // and no event is raised.
            foreach (NetworkParticipant participant in Participants)
            {
                if (participant.Id == e.ConnectionId)
                {
                    Participants.Remove(participant);
                    Events.Raise(new NetworkParticipantRemovedEvent { ParticipantId = participant.Id });
                    break;
                }
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, State {1}, ServerAddress {2}, Port {3}, MaxConnections {4}, IsServer {5}, IsClient {6}, Participants.Count {7}", base.ToString(), State, ServerAddress, Port, MaxConnections, IsServer, IsClient, Participants.Count);
        }

        protected abstract bool GetIsServer();
        protected abstract bool GetIsClient();
    }
}
