/*
 * Drives the networked turn cycle of a campaign through events and mirrors its state onto the
 * local network participant. Connecting adds the move and sync listeners. When the connected
 * participants match the builder's Local and Remote players, the server starts the campaign. After
 * each resolved move, or after controller initialization, every side computes a snapshot CRC and
 * reports ready to the server. After the campaign loads, the server first sends a sync snapshot,
 * which clients save and resume from. Once all participants are ready, the server checks the CRCs
 * and sends move start. Locally made moves go to the server, which relays them to its own board or
 * to remote participants.
 */
namespace BRIREVAN.Campaigns {
  using System.Linq;
  using UnityEngine;

  using BRIREVAN.Network;
  using BRIREVAN.Players;
  using BRIREVAN.Events;
  using BRIREVAN.Extensions;
  using Boards;

  /// <summary>
  /// Campaign Network Handler
  /// Makes use of NetworkManger and NetworkController for the state of NetworkedGamePlay
  /// <para> State</para>  
  /// <para> Orientation</para>  
  /// </summary>
  public class CampaignNetworkHandler : EventHandler {
    /// <summary>
    /// Changed only through SetState, which raises a state event only when the value actually
    /// changes.
    /// </summary>
    protected NetworkParticipantState state;

    public CampaignNetworkHandler() {
    }

    public NetworkParticipantState State {
      get { return GetState(); }
      set { SetState(value); }
    }

    /// <summary>
    /// Null when the manager, controller or participant is missing. DoMoveResolved uses it without
    /// a check, so it needs a live connection.
    /// </summary>
    NetworkParticipant Participant {
      get {
        if (NetworkManager != null && NetworkManager.NetworkController != null && NetworkManager.NetworkController.Participant != null) {
          return NetworkManager.NetworkController.Participant;
        }
        return null;
      }
    }

    protected override void OnEnable() {
      Log.Debug($"CampaignNetworkHandler.OnEnable()", gameObject);
      base.OnEnable();

      // Each enable restarts the handler at New, raising a state event if the state was anything
      // else.
      State = NetworkParticipantState.New;
    }

    //-- event subscription ------------------------------------------------------------
    public override void SubscribeEvents() {
      Log.Debug($"CampaignNetworkHandler.SubscribeEvents()", gameObject);

      Events.AddListener<NetworkConnectedEvent>(OnNetworkConnected);
      Events.AddListener<NetworkDisconnectedEvent>(OnNetworkDisconnected);
      Events.AddListener<NetworkParticipantAddedEvent>(OnNetworkParticipantAdded);
      Events.AddListener<NetworkParticipantRemovedEvent>(OnNetworkParticipantRemoved);
      Events.AddListener<NetworkParticipantReadyEvent>(OnNetworkParticipantReady);
    }

    // subscribe to Network events after Network connection established
    public virtual void SubscribeNetworkEvents() {
      Log.Debug($"CampaignNetworkHandler.SubscribeNetworkEvents()", gameObject);

      Events.AddListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
      Events.AddListener<MoveResolvedEvent>(OnMoveResolved);
      Events.AddListener<BoardMoveCommandEvent>(OnBoardMoveCommand);

      Events.AddListener<NetworkSyncEvent>(OnNetworkSync);
      Events.AddListener<NetworkMoveStartEvent>(OnNetworkMoveStart);
      Events.AddListener<NetworkMoveEvent>(OnNetworkMove);
    }

    public override void UnsubscribeEvents() {
      Log.Debug($"CampaignNetworkHandler.UnsubscribeEvents()", gameObject);

      Events.RemoveListener<NetworkConnectedEvent>(OnNetworkConnected);
      Events.RemoveListener<NetworkDisconnectedEvent>(OnNetworkDisconnected);
      Events.RemoveListener<NetworkParticipantAddedEvent>(OnNetworkParticipantAdded);
      Events.RemoveListener<NetworkParticipantRemovedEvent>(OnNetworkParticipantRemoved);
      Events.RemoveListener<NetworkParticipantReadyEvent>(OnNetworkParticipantReady);

      // Network listeners are removed too, so teardown leaves none behind even without a
      // disconnect event.
      UnsubscribeNetworkEvents();
    }

    // unsubscribe to Network events on network disconnect
    public virtual void UnsubscribeNetworkEvents() {
      Log.Debug($"CampaignNetworkHandler.UnsubscribeNetworkEvents()", gameObject);

      Events.RemoveListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
      Events.RemoveListener<MoveResolvedEvent>(OnMoveResolved);
      Events.RemoveListener<BoardMoveCommandEvent>(OnBoardMoveCommand);

      Events.RemoveListener<NetworkSyncEvent>(OnNetworkSync);
      Events.RemoveListener<NetworkMoveStartEvent>(OnNetworkMoveStart);
      Events.RemoveListener<NetworkMoveEvent>(OnNetworkMove);
    }






    // -- Events ------------------------------------------------------------------------
    // these occur in a Network Server or P2P context
    protected virtual void OnGameControllerInitialized(GameControllerInitializedEvent e) {
      Log.Debug($"GameManager.OnGameControllerInitialized({e})", gameObject);

      // Controller initialization runs the same ready handshake as a resolved move, which starts
      // the first sync and ready round.
      DoMoveResolved();
    }

    // these occur in both Server and Client context on Network multiplayer games
    protected virtual void OnMoveResolved(MoveResolvedEvent e) {
      Log.Debug($"CampaignNetworkHandler.OnMoveResolved(e: {e}) Game.State {Game.State}, e.Board.State {e.Board.State}", gameObject);

      // Raise MoveEndEvent for classes outside of Campaign
      Events.Raise(new MoveEndEvent() { Campaign = Game.Campaign });

      // MoveEndEvent is raised before the handshake, so outside listeners see the end of the move
      // before any ready message is sent.
      DoMoveResolved();
    }

    protected virtual void DoMoveResolved() {
      Log.Debug($"CampaignNetworkHandler.DoMoveResolved() State {State}", gameObject);

      string snapshot = Game.Snapshot;

      // provide CRC to accompany ready
      Participant.CRC = snapshot.CRC();

      switch (NetworkManager.Mode) {
        case NetworkMode.Server:
          // Sync happens only from Loading, that is on the first resolution after a campaign
          // starts. Later rounds skip it because the state has moved on.
          if (State == NetworkParticipantState.Loading) {
            State = NetworkParticipantState.Syncing;

            // Send Sync to Local Participant and then set State of all Client Participants to Syncing
            NetworkManager.NetworkController.SendToParticipant(new NetworkSyncEvent() { Snapshot = snapshot }, null);
            // Resetting every participant to Syncing means readiness for this round is counted
            // only from ready messages that arrive afterwards.
            foreach (NetworkParticipant p in NetworkManager.NetworkController.Participants) {
              p.State = NetworkParticipantState.Syncing;
            }
          }
          break;
        case NetworkMode.Client:
          break;
        case NetworkMode.None:
          break;
        default:
          Log.Error($"CampaignNetworkHandler.OnMoveResolved() unhandled NetworkManager.Mode {NetworkManager.Mode}", gameObject);
          break;

      }
      // Send ready
      NetworkManager.NetworkController.SendToServer(new NetworkParticipantReadyEvent() { CRC = Participant.CRC });
    }

    protected virtual void OnNetworkParticipantReady(NetworkParticipantReadyEvent e) {
      Log.Debug($"CampaignNetworkHandler.OnNetworkParticipantReady({e}) State {State}", gameObject);

      // The sender is looked up by the event's From, and the result is used without a null check.
      var participant = NetworkManager.NetworkController.FindParticipant(e.From);
      participant.State = NetworkParticipantState.Ready;
      participant.CRC = e.CRC;
      var allReady = false;

      // All are ready only when every participant is Ready. For example, with 3 participants and 2
      // ready, the third ready message completes the round. Ready stays set until
      // OnNetworkMoveStart switches everyone to Waiting.
      var readyParticipants = NetworkManager.NetworkController.Participants.Where(p => p.State == NetworkParticipantState.Ready).ToList();
      if (readyParticipants.Count == NetworkManager.NetworkController.Participants.Count) {
        Log.Debug($"CampaignNetworkHandler.OnNetworkParticipantReady() all participants ready, State {State}", gameObject);

        if (NetworkManager.Mode == NetworkMode.Server) {
          // CRC check
          foreach (NetworkParticipant p in readyParticipants) {
            // A mismatch is only logged. Move start is still sent below.
            if (p.CRC != Participant.CRC) {
              Log.Error($"CampaignNetworkHandler.OnNetworkParticipantReady() p.CRC {p.CRC}, Server CRC {Participant.CRC}, CRC mismatch, client is not sync'd with server", gameObject);
            }
          }
        }
        allReady = true;
      }

      switch (NetworkManager.Mode) {
        case NetworkMode.Server:
          // Only the server starts a move. Clients wait for the NetworkMoveStartEvent to arrive.
          if (allReady) {
            //send NetworkMoveStart to Local and then set remote Participants to State.Waiting
            NetworkManager.NetworkController.SendToParticipant(new NetworkMoveStartEvent(), null);
          }
          break;
        case NetworkMode.Client:
          break;
        case NetworkMode.None:
          break;
        default:
          Log.Error($"CampaignNetworkHandler.OnNetworkParticipantReady() unhandled NetworkManager.Mode {NetworkManager.Mode}", gameObject);
          break;
      }

      if (allReady) {
        // All Participants are Ready
        State = NetworkParticipantState.Ready;
      }
    }

    protected virtual void OnNetworkMoveStart(NetworkMoveStartEvent e) {
      Log.Debug($"CampaignNetworkHandler.OnNetworkMoveStart({e})", gameObject);

      foreach (NetworkParticipant p in NetworkManager.NetworkController.Participants) {
        // Setting everyone to Waiting clears Ready, so the next round's count starts from zero.
        p.State = NetworkParticipantState.Waiting;
      }
      Events.Raise(new MoveStartEvent() { Campaign = Game.Campaign });
    }

    protected virtual void OnBoardMoveCommand(BoardMoveCommandEvent e) {
      // Only commands already marked handled, for a player this instance owns, are sent to the
      // server. Commands raised below from network moves start with Handled false.
      if (e.Handled) {
        Log.Debug($"CampaignNetworkHandler.OnBoardMoveCommand({e})", gameObject);

        if (NetworkManager.IsOwner(e.Player)) {
          NetworkManager.NetworkController.SendToServer(new NetworkMoveEvent() { PlayerId = e.Player.Id, MoveFrom = e.From, MoveTo = e.To });
        }
      }
    }

    protected virtual void OnNetworkMove(NetworkMoveEvent e) {
      Log.Debug($"CampaignNetworkHandler.OnNetworkMove({e})", gameObject);

      if (NetworkManager.Mode == NetworkMode.Server) {
        var crcMatch = true;

        if (crcMatch) {
          // 1. Route to Board Server or Remote
          foreach (NetworkParticipant p in NetworkManager.NetworkController.Participants) {
            // the originating participant has already applied the move locally
            if (p.PlayerId == e.PlayerId) {
              continue;
            }
            // Participants are matched to campaign players by PlayerId. A participant with no
            // matching player is logged and skipped.
            IPlayer player = Game.Campaign.Players.Find(candidate => { return candidate.Id == p.PlayerId; });
            if (player != null) {
              if (NetworkManager.IsOwner(player)) {
                // route event to local Board
                Events.Raise(new BoardMoveCommandEvent() { Handled = false, From = e.MoveFrom, To = e.MoveTo });
              } else {
                // route event to Remote
                NetworkManager.NetworkController.SendToParticipant(new NetworkMoveEvent() { PlayerId = e.PlayerId, MoveFrom = e.MoveFrom, MoveTo = e.MoveTo }, p);
              }
            } else {
              Log.Error($"CampaignNetworkHandler.OnNetworkMove({e}) unable to find player for partcipant {p}", gameObject);
            }
          }
        }
      } else {
        // 2. Route Client
        // route event to local Board
        Events.Raise(new BoardMoveCommandEvent() { Handled = false, From = e.MoveFrom, To = e.MoveTo });
      }
    }


    protected virtual void OnNetworkConnected(NetworkConnectedEvent e) {
      Log.Debug($"CampaignNetworkHandler.OnNetworkConnected({e})", gameObject);

      // Move and sync listeners are added only now, which is why they are inactive before a
      // connection exists.
      SubscribeNetworkEvents();

      State = NetworkParticipantState.Waiting;
    }

    protected virtual void OnNetworkDisconnected(NetworkDisconnectedEvent e) {
      Log.Debug($"CampaignNetworkHandler.OnNetworkDisconnected({e})", gameObject);

      // Dropping these listeners stops move and sync handling until the next connection.
      UnsubscribeNetworkEvents();

      State = NetworkParticipantState.Disconnected;
    }

    protected virtual void OnNetworkParticipantAdded(NetworkParticipantAddedEvent e) {
      Log.Debug($"CampaignNetworkHandler.OnNetworkParticipantAdded({e}) NetowrkManager.Mode={NetworkManager.Mode}, ParticipantPlayers.Count={CampaignFactory.Builder.ParticipantPlayers.Count}, Participants.Count={NetworkManager.NetworkController.Participants.Count}", gameObject);

      // Requires CampaignFactory.Builder to be set. For example, a builder with 2 Local players, 1
      // Remote player and 1 other-kind player starts loading when the third participant is added.
      if (CampaignFactory.Builder.ParticipantPlayers.Count == NetworkManager.NetworkController.Participants.Count) {
        Log.Debug($"CampaignNetworkHandler.OnNetworkParticipantAdded() CampaignFactory.Builder.ParticipantPlayers.Count {CampaignFactory.Builder.ParticipantPlayers.Count}, Participants.Count {NetworkManager.NetworkController.Participants.Count}", gameObject);

        State = NetworkParticipantState.Loading;
        if (NetworkManager.Mode == NetworkMode.Server) {
          // Only Server starts new Campaign
          Game.NewCampaign(CampaignFactory.Builder);
        }
      }
    }

    protected virtual void OnNetworkParticipantRemoved(NetworkParticipantRemovedEvent e) {
      Log.Debug($"CampaignNetworkHandler.OnNetworkParticipantRemoved({e})", gameObject);

      // Removal only returns to Waiting. The running campaign is left as it is.
      State = NetworkParticipantState.Waiting;
    }

    protected virtual void OnNetworkSync(NetworkSyncEvent e) {
      Log.Debug($"CampaignNetworkHandler.OnNetworkSync({e})", gameObject);

      // Only clients apply the sync: they save the server's snapshot and then resume from it with
      // the builder. The server ignores the copy sent to its own participant.
      if (NetworkManager.Mode == NetworkMode.Client) {
        State = NetworkParticipantState.Syncing;
        Game.Save(e.Snapshot);
        Game.ResumeCampaign(CampaignFactory.Builder);
      }
    }

    // -- Properties --------------------------------------------------------------------
    protected virtual NetworkParticipantState GetState() {
      return state;
    }

    protected virtual void SetState(NetworkParticipantState value) {
      Log.Debug($"CampaignNetworkHandler.SetState({value})", gameObject);

      // Setting the current value again does nothing. A change updates the field, mirrors it to
      // the participant if one exists, and then raises the event.
      if (state != value) {
        state = value;
        if (Participant != null) {
          Participant.State = state;
        }
        Events.Raise(new NetworkParticipantStateEvent() { State = State });
      }
    }

    // -- Object ------------------------------------------------------------------------
    public override string ToString() {
      // Adds nothing beyond the base string.
      return $"{base.ToString()}";
    }
  }
}
