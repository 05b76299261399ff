/*
 * Counts levels started: the handler hears every GameStateEvent, but only the NewLevel state adds
 * one to its stat.
 */
using UnityEngine;

using BRIREVAN.Events;

namespace BRIREVAN.Stats {
  /// <summary>
  /// Levels started stat
  /// </summary>
  [StatHandler(Id = "LevelsStarted", Title = "Levels started", Kind = StatKind.Int)]
  public class LevelsStartedStat : StatHandler {
    #region MonoBehaviour functions

    public override void SubscribeEvents() {
      Log.Debug(string.Format("LevelsStartedStat.SubscribeEvents()"));
      Events.AddListener<GameStateEvent>(OnGameState);
    }

    public override void UnsubscribeEvents() {
      Log.Debug(string.Format("LevelsStartedStat.UnsubscribeEvents()"));
      Events.RemoveListener<GameStateEvent>(OnGameState);
    }

    #endregion

    #region Events

    private void OnGameState(GameStateEvent e) {
      // The mode check runs before the state switch, so NewLevel events are skipped too when
      // CanAdd is false. All other states pass through the switch with no effect.
      if (!CanAdd()) { return; }

      switch (e.State) {
        case GameState.NewLevel:
          Stat.Add(1);
          break;
      }

    }

    #endregion
  }
}
