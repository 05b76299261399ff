/*
 * Unlocks when a token is added and the player's PlayerStats already holds Jump. That bit is set
 * by a separate TokenAddEvent handler that compares the move's from and to coordinates. So whether
 * this check sees a jump made by the current move depends on which of the two listeners the event
 * system calls first.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Extensions;
using BRIREVAN.Players.Braletix;

namespace BRIREVAN.Achievements.Braletix
{
    public class LocalityAchievement : AchievementHandler
    {
        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"LocalityAchievement.SubscribeEvents()");

            base.SubscribeEvents();
            Events.AddListener<TokenAddEvent>(OnTokenAdd);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"LocalityAchievement.UnsubscribeEvents()");

            base.UnsubscribeEvents();
            Events.RemoveListener<TokenAddEvent>(OnTokenAdd);
        }

        private void OnTokenAdd(TokenAddEvent e)
        {
            Log.Debug($"LocalityAchievement.OnTokenAdd({e}");

            var player = (Player)e.Campaign.Player;
            // The flag is read as accumulated, so a jump made on any earlier add still qualifies.
            if (player.PlayerStats.HasFlag(PlayerStats.Jump))
            {
                Achievements.UnlockAchievement(description.id);
            }
        }

        #endregion
    }
}
