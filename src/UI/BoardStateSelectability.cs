/*
 * Enables or disables a required SelectableController on the same object from the board state. It
 * is disabled during level bonus and level-up states and enabled otherwise. OnEnable fetches the
 * controller and calls ToggleSelectable with the default None, so the control starts interactable.
 * Each later BoardStateEvent re-evaluates the state. None of this happens unless the application
 * is in Normal mode.
 */
using BRIREVAN.Events;

using UnityEngine;

namespace BRIREVAN.UI {
  /// <summary>
  /// Changes SelectableController.Interactable depending on the state of the board.
  /// </summary>
  [RequireComponent(typeof(SelectableController))]
  public class BoardStateSelectability : EventHandler {
    SelectableController selectableController;

    #region Unity
    /// <inheritdoc />
    protected override void OnEnable() {
      Log.Debug($"BoardStateSelectability.OnEnable()");
      base.OnEnable();
      // The controller is fetched on every enable, before the first toggle uses it.
      selectableController = GetComponent<SelectableController>();
      if (selectableController == null) {
        Log.Error($"BoardStateSelectability.OnEnable() did not find a selectable controller");
      }
      ToggleSelectable();
    }
    #endregion  // Unity

    #region EventHandler
    /// <inheritdoc />
    public override void SubscribeEvents() {
      Log.Debug($"BoardStateSelectability.SubscribeEvents()");
      Events.AddListener<BoardStateEvent>(OnBoardState);
    }

    /// <inheritdoc />
    public override void UnsubscribeEvents() {
      Log.Debug($"BoardStateSelectability.UnsubscribeEvents()");
      Events.RemoveListener<BoardStateEvent>(OnBoardState);
    }
    #endregion  // EventHandler

    #region Functionality
    /// <summary>
    /// Handles BoardState events to determine how to lock the selectable controller.
    /// </summary>
    /// <param name="e">Board State Event</param>
    protected virtual void OnBoardState(BoardStateEvent e) {
      Log.Debug($"BoardStateSelectability.OnBoardState({e})");
      ToggleSelectable(e.State);
    }

    protected virtual void ToggleSelectable(BoardState state = BoardState.None) {
      Log.Debug($"BoardStateSelectability.ToggleSelectable(state: {state}) name {name}");

      // don't change anything if not NORMAL mode
      if (!ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this)) {
        // Outside Normal mode, Interactable keeps whatever value it last had.
        return;
      }

      bool interactable = true;
      // Only these four states lock the control; every other state, including the default None,
      // unlocks it.
      switch (state) {
        case BoardState.LevelBonus:
        case BoardState.LevelBonusDone:
        case BoardState.LevelUp:
        case BoardState.LevelingUp:
          interactable = false;
          break;
        default:
          interactable = true;
          break;
      }
      selectableController.Interactable = interactable;
    }
    #endregion  // Functionality
  }
}
