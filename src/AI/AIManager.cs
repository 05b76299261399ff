/*
 * Drives an AI player's turns. While subscribed, it listens for the start of each move and, when
 * the campaign's current player is an AI, runs the subclass's Think coroutine. Subclasses set the
 * shared thinking flag while a Think run is active, so a second MoveStartEvent does not start
 * another run. Stop clears that flag and halts every coroutine on this component. It runs when
 * events are unsubscribed and when the game controller is destroyed.
 */
using System.Collections;
using BRIREVAN.Boards;
using BRIREVAN.Events;
using BRIREVAN.Players;

namespace BRIREVAN.AI
{
    /// <summary>
    /// Base class for AI player operations
    /// </summary>
    public abstract class AIManager : EventHandler
    {
        private IPlayer player;

        /// <summary>
        /// Used for coroutine that is thinking about next move
        /// </summary>
        protected bool thinking;

        /// <summary>
        /// Reads and writes go through the virtual GetPlayer and SetPlayer, so subclasses can
        /// change how the player is stored.
        /// </summary>
        public IPlayer Player
    {
      get { return GetPlayer(); }
      set { SetPlayer (value); }
    }

        //  ABSTRACT METHODS
        #region Interface Implementations
        // Base class for querying current player's status to take next move.
        // Expected to be long running - uses Coroutine
        protected abstract IEnumerator Think(MoveStartEvent e, IPlayer player);
    #endregion

    #region Public Methods
    #region EventHandler Implementations
    public override void SubscribeEvents ()
    {
      Log.Debug (string.Format ("AIManager.SubscribeEvents()"));
      Events.AddListener<GameControllerDestroyEvent> (OnGameControllerDestroy);
      Events.AddListener<MoveStartEvent> (OnBoardTurnStart);
    }

    public override void UnsubscribeEvents ()
    {
      Log.Debug (string.Format ("AIManager.UnsubscribeEvents()"));
      Stop ();

      Events.RemoveListener<GameControllerDestroyEvent> (OnGameControllerDestroy);
      Events.RemoveListener<MoveStartEvent> (OnBoardTurnStart);
    }

    #endregion
    #endregion

    #region Protected Methods
    #region EventHandlers
    private void OnBoardTurnStart (MoveStartEvent e)
    {
      Log.Debug (string.Format ("AIManager.OnBoardTurnStart({0}) thinking={1}, e.Campaign.Player={2}", e, thinking, e.Campaign.Player));

      // Unity runs a coroutine up to its first yield inside StartCoroutine. A Think that sets
      // thinking before yielding therefore makes any MoveStartEvent raised during the turn skip
      // this branch.
      if (!thinking && e.Campaign.Player.Kind == PlayerKind.AI)
      {
        StartCoroutine (Think (e, e.Campaign.Player));
      }
    }

    protected void OnGameControllerDestroy (GameControllerDestroyEvent e)
    {
      Log.Debug (string.Format ("AIManager.OnGameControllerDestroy({0})", e));

      Stop ();
    }
    #endregion
    #endregion

    #region Properties
    protected void Stop()
    {
      Log.Debug (string.Format ("AIManager.Stop()"));

        thinking = false;


        StopAllCoroutines ();
    }

    protected virtual IPlayer GetPlayer ()
    {
      return player;
    }

    protected virtual void SetPlayer (IPlayer value)
    {
      if (player != value)
      {
        player = value;
      }
    }
    #endregion

    #region Common Overrides
    public override string ToString ()
    {
      return string.Format ("{0}, Player {1}", base.ToString (), Player);
    }
    #endregion
  }
}
