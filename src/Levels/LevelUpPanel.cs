/*
 * Keeps keyboard and controller focus on a panel by rerunning input-mode configuration at Start
 * and on every SceneOpenEvent. The base class resolves the mode. For keyboard or controller, the
 * panel selects the first enabled selectable, looked up in selectableContainerDefault if one is
 * assigned and in the whole panel otherwise. Mouse mode needs no selection. The listener added in
 * SubscribeEvents is removed in UnsubscribeEvents with the same handler.
 */
using BRIREVAN.UI;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;

namespace BRIREVAN.Levels
{
    public class LevelUpPanel : UIContainer
    {
        /// <summary>
        /// Optional container to search for the initial selection; when it is null, the panel's own
        /// GameObject is searched.
        /// </summary>
        public GameObject selectableContainerDefault;

        #region Lifecycle
        // Use this for initialization
        protected virtual void Start()
        {
            Log.Debug($"LevelUpPanel.Start()");
            // Sets the initial selection once the panel starts.
            Refresh();
        }
        #endregion Lifecycle

        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"LevelUpPanel.SubscribeEvents()");
            base.SubscribeEvents();
            Events.AddListener<SceneOpenEvent>(OnSceneOpen);
        }
        public override void UnsubscribeEvents()
        {
            Log.Debug($"LevelUpPanel.UnsubscribeEvents()");
            base.UnsubscribeEvents();
            Events.RemoveListener<SceneOpenEvent>(OnSceneOpen);
        }

        private void OnSceneOpen(SceneOpenEvent e)
        {
            Log.Debug($"LevelUpPanel.OnSceneOpen({e})");
            // Runs the same refresh as Start, so the selection is set again for each opened scene.
            Refresh();
        }

        #endregion Events

        #region Core display management
        protected virtual void Refresh()
        {
            Log.Debug($"LevelUpPanel.Refresh()");
            ConfigureInputMode();
        }

        // This will be the Input Mode for the run. It might not be the same as the Game if, for instance, one wants mouse interaction all along.
        protected override InputMode ConfigureInputMode(InputMode mode = InputMode.None)
        {
            Log.Debug($"LevelUpPanel.ConfigureInputMode(inputMode: {mode})");
            // The switch below uses the mode the base returns for the argument (None by default),
            // not the argument itself.
            mode = base.ConfigureInputMode(mode);

            switch (mode)
            {
                case InputMode.Mouse:
                    {
                        Log.Verbose($"LevelUpPanel.ConfigureInputMode(inputMode: {mode}) mouse mode, nothing to do");
                        break;
                    }
                case InputMode.Keyboard:
                // Keyboard and controller share one branch, as both need a selected element to
                // navigate from.
                case InputMode.Controller:
                    {
                        GameObject selectable = null;
                        if (selectableContainerDefault != null)
                        {
                            Log.Verbose($"LevelUpPanel.ConfigureInputMode(inputMode: {mode}) looking for selectable in selectableContainerDefault {selectableContainerDefault}", selectableContainerDefault);
                            selectable = FindFirstEnabledSelectable(selectableContainerDefault);
                        }
                        else
                        {
                            Log.Verbose($"LevelUpPanel.ConfigureInputMode(inputMode: {mode}) looking for selectable in gameObject {gameObject}", gameObject);
                            selectable = FindFirstEnabledSelectable(gameObject);
                        }
                        // When nothing enabled is found, SetSelected is not called and only a
                        // debug message is logged.
                        if (selectable != null)
                        {
                            Log.Debug($"LevelUpPanel.ConfigureInputMode() calling SetSelected({selectable})", selectable);
                            SetSelected(selectable);
                        }
                        else
                        {
                            Log.Debug($"LevelUpPanel.ConfigureInputMode() failed to find selectable");
                        }
                        break;
                    }
                default:
                    {
                        // Other modes, None included, are only reported as errors when a Game
                        // exists, so running without one stays silent.
                        if (Game != null)
                        {
                            Log.Error($"LevelUpPanel.ConfigureInputMode({mode}) unexpected InputMode");
                        }
                        break;
                    }
            }

            // Returns the resolved mode so overrides can act on it.
            return mode;
        }
        #endregion Core display management
    }
}
