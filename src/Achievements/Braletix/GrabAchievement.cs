/*
 * Unlocks on every TokenGrabEvent, whatever the event holds.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;

namespace BRIREVAN.Achievements.Braletix
{
    public class GrabAchievement : AchievementHandler
    {
        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"GrabAchievement.SubscribeEvents()");

            // The base listeners are added before the grab listener, and UnsubscribeEvents mirrors
            // this, so both sets come and go together.
            base.SubscribeEvents();
            Events.AddListener<TokenGrabEvent>(OnTokenGrab);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"GrabAchievement.UnsubscribeEvents()");

            base.UnsubscribeEvents();
            Events.RemoveListener<TokenGrabEvent>(OnTokenGrab);
        }

        private void OnTokenGrab(TokenGrabEvent e)
        {
            Log.Debug($"GrabAchievement.OnTokenGrab({e}");

            Achievements.UnlockAchievement(description.id);
        }

        #endregion
    }
}
