/*
 * Shows a one-line development readout of game and board state in a UI text label. Start waits
 * until Game exists and its State has left None. It then either starts a polling loop or, when the
 * Stats debug flag is clear, disables the component. The loop reads the controller board and the
 * campaign into string fields every half second and rebuilds the label from them. Around screen
 * captures the label is faded to alpha 0 and then back to the alpha read in Start.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Boards;
using BRIREVAN.Extensions;
using BRIREVAN.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BRIREVAN {
  /// <summary>
  /// Displays game state for development.
  /// </summary>
  /// <remarks>
  /// Only when the Stats debug flag is set.
  /// </remarks>
  public class BoardStats : BRIREVAN.Events.EventHandler {
    /// <summary>
    /// Set in inspector
    /// </summary>
    public Text labelStats;

    #region EventHandler
    /// <inheritdoc />
    public override void SubscribeEvents() {
      Events.AddListener<ScreenCaptureBeforeEvent>(OnScreenCaptureBefore);
      Events.AddListener<ScreenCaptureAfterEvent>(OnScreenCaptureAfter);
    }

    /// <inheritdoc />
    public override void UnsubscribeEvents() {
      Events.RemoveListener<ScreenCaptureBeforeEvent>(OnScreenCaptureBefore);
      Events.RemoveListener<ScreenCaptureAfterEvent>(OnScreenCaptureAfter);
    }
    #endregion  // EventHandler

    #region CoRoutines
    /// <summary>
    /// Wait for the game to be ready, then start the display if the Stats debug flag is set.
    /// </summary>
    public IEnumerator Start() {
      Log.Debug($"BoardStats.Start()");
      labelStats.text = stats;
      // The starting alpha is kept so OnScreenCaptureAfter can return the label to it after a
      // capture has hidden it.
      labelAlpha = this.labelStats.color.a;

      // wait to ensure the whole starting environment is ready
      while (Game == null) {
        yield return null;
      }
      // None means the game has not started yet, so the readout waits for any other state before
      // it reads game data.
      while (Game.State == GameState.None) {
        yield return null;
      }

      if (ApplicationManager<GameManager>.DebugFlags.HasFlag(DebugFlags.Stats)) {
        StartCoroutine(UpdateDisplay());
      }
      else {
        // With the flag clear no update loop runs, and the label keeps the empty text assigned
        // above.
        this.enabled = false;
      }
    }
    #endregion  // Coroutines

    #region Functionality

    string stats = string.Empty;
    float labelAlpha = 1.0f;
    string phase = string.Empty;
    string boardState = string.Empty;
    string gameState = string.Empty;
    string moved = string.Empty;
    string playerId = string.Empty;
    string tipId = string.Empty;
    string swipeAction = string.Empty;
    string swipeDirection = string.Empty;
    string levelInfo = string.Empty;

    void OnScreenCaptureBefore(ScreenCaptureBeforeEvent e) {
      // Hides the readout so it does not appear in the captured image.
      StartCoroutine(this.labelStats.FadeTo(0f, 0f));
    }

    void OnScreenCaptureAfter(ScreenCaptureAfterEvent e) {
      StartCoroutine(this.labelStats.FadeTo(labelAlpha, 0f));
    }

    IEnumerator UpdateDisplay() {
      Log.Debug($"BoardStats.UpdateDisplay()");

      while (true) {
        // Without a controller the fields keep their previous values, so the label repeats the
        // last snapshot, or empty fields before the first one.
        if (Game.Controller != null) {
          // The cast expects the controller to implement IBoard and throws InvalidCastException if
          // it does not.
          IBoard board = (IBoard)Game.Controller;

          phase = board.Phase.ToString();
          gameState = Game.State.ToString();
          boardState = board.State.ToString();
          moved = (board.Moved) ? "T" : "F";
          playerId = Game.Campaign.Player.Id;
          // Joins the campaign id, level id, "T" and the turn; for example, campaign "C", level
          // "3" and turn 5 give "C3T5".
          tipId = $"{Game.Campaign.Id}{Game.Campaign.Level.Id}T{Game.Campaign.Level.Turn}";
          swipeAction = board.SwipeAction.ToString();
          // Only the first character of the direction's name is shown, to keep the line short.
          swipeDirection = board.SwipeDirection.ToString()[0].ToString();
          levelInfo = $"Seed:{Game.Campaign.Level.Seed} PrevSeed:{Game.Campaign.Level.PreviousSeed}";
        }
        // The -12 and -8 alignments pad values with trailing spaces so the columns stay steady
        // between updates; longer values are not cut.
        stats =
            $"G:{gameState, -12} B:{boardState, -12} P:{phase, -8} SA:{swipeAction, -12} SD:{swipeDirection} Tip:{tipId} {playerId} Moved:{moved} {levelInfo}";
        labelStats.text = stats;
        // The readout refreshes twice a second rather than every frame.
        yield return WaitFor.Seconds(0.5f);
      }
    }
    #endregion // Functionality
  }
}
