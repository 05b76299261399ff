using BRIREVAN.Animations;
using BRIREVAN.Events;
using BRIREVAN.Tokens;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIREVAN.Boards {

  /// <summary>
  /// Shakes the tokens next to a picked up token that it can validly move to.
  /// </summary>
  public class BoardPickupAnimation : AnimationHandler {

    /// <summary>
    /// Inspector setting; how much movement to use for shake effect.
    /// </summary>
    public float magnitude = 0.01f;

    /// <summary>
    /// Inspector setting; seconds between random shake positions.
    /// </summary>
    public float frequency = 0.05f;

    #region EventHandler
    //  - SubscribeEvents()
    //  - UnsubscribeEvents()
    /// <inheritdoc />
    public override void SubscribeEvents() {
      Log.Debug($"BoardPickupAnimation.UnsubscribeEvents()");
      Events.AddListener<BoardPickupEvent>(OnBoardPickup);
      Events.AddListener<BoardReleaseEvent>(OnBoardRelease);
    }

    /// <inheritdoc />
    public override void UnsubscribeEvents() {
      Log.Debug($"BoardPickupAnimation.UnsubscribeEvents()");
      Events.RemoveListener<BoardPickupEvent>(OnBoardPickup);
      Events.RemoveListener<BoardReleaseEvent>(OnBoardRelease);
    }
    #endregion // EventHandler

    #region AnimationHandler
    //  - Play()
    /// <inheritdoc />
    override public void Play() {
      Log.Error($"BoardPickupAnimation.Play() cannot be called without a BoardPickupEvent");
    }

    /// <summary>
    /// Start the coroutine to animate on pickup.
    /// </summary>
    /// <param name="e">The Board Pickup Event for the interactor board.</param>
    public virtual void Play(BoardPickupEvent e) {
      Log.Debug($"BoardPickupAnimation.Play({e})");
      base.Play();
      IBoard board = e.Board;
      // A token with no coordinate on this board would leave origin null; each neighbour is looked
      // up from it.
      Coordinate origin = board.CoordinateAt(e.Token);
      Coordinate to;
      List<Token> validTokens = new List<Token>();
      List<Compass> compasses = new List<Compass> {
        Compass.North,
        Compass.South,
        Compass.East,
        Compass.West
      };
      foreach (Compass facing in compasses) {
        to = board.CoordinateAt(origin, facing);
        // Off-board neighbours come back null and are skipped; the move check runs only for real
        // neighbours.
        if (to != null&& board.ValidMove(origin, to) != BoardMove.None) {
          validTokens.Add(board.Tokens[to.Key]);
        }
      }
      foreach (Token validToken in validTokens) {
        // Resetting to the resting location first means Shake records that as its start, not a
        // position left mid-wiggle by an earlier run.
        validToken.transform.localPosition = validToken.Location;
        StartCoroutine(Shake(validToken, magnitude));
      }
    }
    #endregion

    #region Functionality
    //  - OnBoardPickup()
    //  - OnBoardRelease()
    //  - Shake()

    /// <summary>
    /// Handle board pickup by passing to the Play function.
    /// </summary>
    /// <param name="e"></param>
    protected virtual void OnBoardPickup(BoardPickupEvent e) {
      Log.Debug($"BoardPickupAnimation.OnBoardPickup({e}");

      Play(e);
    }

    /// <summary>
    /// Handle board release by calling Stop
    /// </summary>
    /// <param name="e"></param>
    protected virtual void OnBoardRelease(BoardReleaseEvent e) {
      Log.Debug($"BoardPickupAnimation.OnBoardRelease({e}");

      Stop();
    }

    /// <summary>
    /// Shakes the given token.
    /// </summary>
    /// <remarks>
    /// Uses an amount to determine how intense the wiggle effect should be.
    /// Checks the running state to determine when to stop.
    /// </remarks>
    /// <param name="token">The Token to shake.</param>
    /// <param name="amount">The max amount each move should change.</param>
    protected virtual IEnumerator Shake(Token token, float amount) {
      Transform transform = token.transform;
      Log.Debug($"BoardPickupAnimation.Shake(transform: {transform}, amount: {amount})");
      Vector3 wiggle = new Vector3(amount, amount, amount);
      Vector3 start = transform.localPosition;
      Vector3 shake = Vector3.zero;
      // Every shaking token polls the shared running flag, so one Stop ends all of them together.
      while (IsRunning) {
        shake.Set(
            UnityEngine.Random.Range(-wiggle.x, wiggle.x),
            UnityEngine.Random.Range(-wiggle.y, wiggle.y),
            UnityEngine.Random.Range(-wiggle.z, wiggle.z)
        );
        transform.localPosition = start + shake;
        // Frequency controls the interval between random positions
        float timer = frequency;
        // Waits at least one frame per position, so a frequency of zero or below still changes
        // position only once per frame.
        while (timer >= 0.0f) {
          timer -= Time.deltaTime;
          if (!IsRunning) {
            Log.Debug($"BoardPickupAnimation.Shake() break");
            // Leaving the inner wait early lets the outer loop see the stopped state at once
            // instead of after the full interval.
            break;
          }
          yield return null;
        }
      }
      Log.Debug($"BoardPickupAnimation.Shake() graceful stop, token Location = {token.Location}");
      // Snaps back to the token's location rather than the recorded start, so the token rests
      // where the board expects it.
      transform.localPosition = token.Location;
    }
    #endregion  // Functionality
  }
}
