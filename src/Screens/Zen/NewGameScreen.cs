/*
 * New-game screen with two resets. Resetting the score only starts a new game. Resetting
 * everything first calls Reset on the CampaignPoetry instance and Achievements.ResetAchievements,
 * then starts a new game the same way.
 */
using BRIREVAN.Campaigns.Zen;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Screens;
using UnityEngine;

namespace BRIREVAN.Screens.Zen
{
    public class NewGameScreen : BRIREVAN.UI.Screen
    {
        //---------------------------------------------------
        public void OnResetScore()
        {
            Log.Debug(string.Format("Zen.NewGameScreen.OnResetScore()"));
            Game.SelectNewGame();
        }

        //---------------------------------------------------
        public void OnResetAll()
        {
            Log.Debug(string.Format("Zen.NewGameScreen.OnResetAll()"));

            // Both resets run before SelectNewGame, so the new game starts from cleared state.
            CampaignPoetry.Instance.Reset();
            Achievements.ResetAchievements();
            Game.SelectNewGame();
        }
    }
}
