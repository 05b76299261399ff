/*
 * Keeps a text field showing the current campaign level's caption, optionally with a prefix for
 * its kind or id and followed by its design score in thousands. It refreshes once when enabled and
 * again each time a GameStateEvent reports the Ready state.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Events;
using BRIREVAN.Commands;
using BRIREVAN.Levels;
using System;
using TMPro;

namespace BRIREVAN.UI
{

    public class LevelNameDisplay : BRIREVAN.Events.EventHandler
    {
        /// <summary>
        /// Reference to the level name display.
        /// </summary>
        public TMP_Text levelName;

        /// <summary>
        /// Show a level kind prefix before the caption.
        /// </summary>
        public bool showPrefix;

        /// <summary>
        /// Subscribe to events.
        /// </summary>
        protected override void OnEnable()
        {
            Log.Debug($"LevelNameDisplay.OnEnable() this={this}");

            // Base setup runs first, and then the display is refreshed at once instead of waiting
            // for the next Ready event.
            base.OnEnable();

            UpdateLevelDisplay();
        }

        /// <summary>
        /// Add specific listeners
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Debug($"LevelNameDisplay.SubscribeEvents() this={this}");

            // Only game state changes are listened to, so other changes to the level show only at
            // the next Ready state or when the component is enabled again.
            Events.AddListener<GameStateEvent>(OnGameState);
        }

        /// <summary>
        /// Remove specific listeners
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Debug($"LevelNameDisplay.UnsubscribeEvents() this={this}");

            Events.RemoveListener<GameStateEvent>(OnGameState);
        }

        /// <summary>
        /// Updates the level id display.
        /// </summary>
        public virtual void UpdateLevelDisplay()
        {
            Log.Debug($"LevelNameDisplay.UpdateLevelDisplay() this={this}");

            // Without an assigned text component the method does nothing.
            if (levelName != null)
            {
                string caption;
                // Game.Campaign.Level must be set whenever this runs, because its properties are
                // read without a null check.
                var level = Game.Campaign.Level;
                if (this.showPrefix)
                {
                    switch (level.Kind)
                    {
                        case (LevelKind.Daily): 
                            caption = $"[D] {level.Caption}";
                            break;
                        case (LevelKind.Workshop):
                            caption = $"[W] {level.Caption}";
                            break;
                        default:
                            // Other kinds show the level id in brackets before the caption.
                            caption = $"[{level.Id}] {level.Caption}";
                            break;
                    }
                }
                else
                {
                    caption = level.Caption;
                }

                // DesignScore
                if (Game.Campaign.Level.DesignScore > 0)
                {
                    // The score is shown in thousands, for example 12500 becomes "12.5k", as a
                    // tinted suffix at 90% size after the bullseye glyph.
                    levelName.text = $"{caption} <color=#5099F5BF><size=90%>{Glyphs.BullsEye}{(Game.Campaign.Level.DesignScore / 1000.0f).ToString()}k</size>";
                }
                else
                {
                    levelName.text = $"{caption}";
                }
            }
        }

        /// <summary>
        /// Handles the game state changes.
        /// </summary>
        /// <param name="e">Game state event.</param>
        private void OnGameState(GameStateEvent e)
        {
            switch (e.State)
            {
                // Only the Ready state triggers a refresh; all other states are ignored.
                case (GameState.Ready):
                    UpdateLevelDisplay();
                    break;

                default:
                    break;
            }
        }
    }
}
