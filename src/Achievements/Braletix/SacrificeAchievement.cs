/*
 * Unlocks on every TokenSacrificeEvent, whatever the event holds.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;

namespace BRIREVAN.Achievements.Braletix
{
    public class SacrificeAchievement : AchievementHandler
    {
        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"SacrificeAchievement.SubscribeEvents()");

            // The base listeners are added first here and removed first in UnsubscribeEvents,
            // which keeps both subscriptions in step.
            base.SubscribeEvents();
            Events.AddListener<TokenSacrificeEvent>(OnTokenSacrifice);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"SacrificeAchievement.UnsubscribeEvents()");

            base.UnsubscribeEvents();
            Events.RemoveListener<TokenSacrificeEvent>(OnTokenSacrifice);
        }

        private void OnTokenSacrifice(TokenSacrificeEvent e)
        {
            Log.Debug($"SacrificeAchievement.OnTokenSacrifice({e}");

            Achievements.UnlockAchievement(description.id);
        }

        #endregion
    }
}
