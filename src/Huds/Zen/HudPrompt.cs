/*
 * Clears the Zen prompt text for Ready and NewLevel by setting the message directly, with no
 * animation. It leaves the message unchanged for LevelUp and GameOver, so any text set earlier
 * stays in place.
 */
using UnityEngine;

using BRIREVAN.Events;
using BRIREVAN.Animations;
using BRIREVAN.Localization;
using BRIREVAN.Sprites;
using BRIREVAN.Tokens;
using BRIREVAN.Products;
using BRIREVAN.Tokens.Zen;
using UnityEngine.UI;

namespace BRIREVAN.Huds.Zen
{
    /// <summary>
    /// Zen.HudPrompt shows the message per the Zen.GameState
    /// </summary>
    [RequireComponent(typeof(BRIREVAN.UI.MessageText))]
    public class HudPrompt : BRIREVAN.Huds.HudPrompt
    {
        #region methods

        protected override void OnGameState(GameStateEvent e)
        {
            switch (e.State)
            {
                case GameState.Ready:
                    messageText.Message = string.Empty;
                    break;

                // LevelUp and GameOver are listed with no action, and states not listed are also
                // left untouched.
                case GameState.LevelUp:
                    break;

                case GameState.NewLevel:
                    messageText.Message = string.Empty;
                    break;

                case GameState.GameOver:
                    break;
            }
        }

        #endregion methods
    }
}
