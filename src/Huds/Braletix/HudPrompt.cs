/*
 * Chooses the prompt text for Braletix game states by overriding the base HUD prompt's state
 * handler, using the MessageText component that the attribute requires. Ready hides the text at
 * once, and NewLevel animates it to an empty string. LevelUp and GameOver animate a localized
 * message, each with an inline fallback string. At LevelUp, the first and last campaign players'
 * scores decide between the level-over text and the Braletix-won text.
 */
using System.Linq;
using BRIREVAN.Events;
using BRIREVAN.Localization;
using UnityEngine;

namespace BRIREVAN.Huds.Braletix
{
    /// <summary>
    /// Braletix.HudPrompt shows the message per the Braletix.GameState
    /// </summary>
    [RequireComponent(typeof(BRIREVAN.UI.MessageText))]
    public class HudPrompt : BRIREVAN.Huds.HudPrompt
    {
        #region methods

        protected override void OnGameState(GameStateEvent e)
        {
            switch (e.State)
            {
                // Ready calls Hide directly instead of animating the text away.
                case GameState.Ready:
                    Log.Verbose($"Braletix.HudPrompt.OnGameState(e: {e}) hiding message text");
                    messageText.Hide();
                    break;

                // With a single player, First() and Last() return the same player, so the scores
                // are equal and the Braletix-won text is chosen.
                case GameState.LevelUp:
                    // NOTE: Player[0] is in Player[0] score
                    LocalizedText localizedText;
                    // Ties count as a Braletix win, because only a strictly greater first-player score
                    // selects the level-over text.
                    if (e.Game.Campaign.Players.First().Score > e.Game.Campaign.Players.Last().Score)
                    {
                        Log.Verbose($"Braletix.HudPrompt.OnGameState(e: {e}) setting LevelUp text");
                        localizedText = LocalizedTextIO.Text(LocalizationKey.LevelUp, "Level over. All tiles visited.");
                        StartCoroutine(messageText.AnimateMessage(localizedText.Text));
                    }
                    else
                    {
                        Log.Verbose($"Braletix.HudPrompt.OnGameState(e: {e}) setting LevelUpBraletix text");
                        localizedText = LocalizedTextIO.Text(LocalizationKey.LevelUpBraletix, "Braletix won!");
                        StartCoroutine(messageText.AnimateMessage(localizedText.Text));
                    }
                    break;

                case GameState.NewLevel:
                    Log.Verbose($"Braletix.HudPrompt.OnGameState(e: {e}) hiding message text");
                    // NewLevel clears by animating an empty message, unlike Ready, which calls
                    // Hide.
                    StartCoroutine(messageText.AnimateMessage(string.Empty));
                    break;

                case GameState.GameOver:
                    Log.Verbose($"Braletix.HudPrompt.OnGameState(e: {e}) setting GameOver text");
                    // GameOver shows one fixed text whatever the scores are.
                    localizedText = LocalizedTextIO.Text(LocalizationKey.GameOver, "No moves. All your points are belong to Braletix!");
                    StartCoroutine(messageText.AnimateMessage(localizedText.Text));
                    break;
            }
        }

        #endregion methods
    }
}
