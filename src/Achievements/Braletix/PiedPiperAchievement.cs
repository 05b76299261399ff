/*
 * Unlocks when a token is added and the player's PlayerStats holds all three Pi flags. The stats
 * tracker sets these for Proto tokens numbered 16, 17 and 18.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Extensions;
using BRIREVAN.Players.Braletix;

namespace BRIREVAN.Achievements.Braletix
{
    public class PiedPiperAchievement : AchievementHandler
    {
        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"PiedPiperAchievement.SubscribeEvents()");

            base.SubscribeEvents();
            Events.AddListener<TokenAddEvent>(OnTokenAdd);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"PiedPiperAchievement.UnsubscribeEvents()");

            base.UnsubscribeEvents();
            Events.RemoveListener<TokenAddEvent>(OnTokenAdd);
        }

        private void OnTokenAdd(TokenAddEvent e)
        {
            Log.Debug($"PiedPiperAchievement.OnTokenAdd({e}");

            var player = (Player)e.Campaign.Player;
            // The flags accumulate across adds, so the three tokens may arrive in any order and at
            // different times. With only CherryPi and LemonPi set, nothing happens until an add
            // sets BlueberryPi.
            if (player.PlayerStats.HasFlag(PlayerStats.CherryPi) && player.PlayerStats.HasFlag(PlayerStats.LemonPi) && player.PlayerStats.HasFlag(PlayerStats.BlueberryPi))
            {
                Achievements.UnlockAchievement(description.id);
            }
        }

        #endregion
    }
}
