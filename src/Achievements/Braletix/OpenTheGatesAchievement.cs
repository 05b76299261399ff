/*
 * Unlocks whenever a TokenAddEvent brings in a new token of kind Void. The player and the
 * coordinates are not consulted.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;

namespace BRIREVAN.Achievements.Braletix
{
    public class OpenTheGatesAchievement : AchievementHandler
    {
        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"OpenTheGatesAchievement.SubscribeEvents()");

            base.SubscribeEvents();
            Events.AddListener<TokenAddEvent>(OnTokenAdd);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"OpenTheGatesAchievement.UnsubscribeEvents()");

            base.UnsubscribeEvents();
            Events.RemoveListener<TokenAddEvent>(OnTokenAdd);
        }

        private void OnTokenAdd(TokenAddEvent e)
        {
            Log.Debug($"OpenTheGatesAchievement.OnTokenAdd({e}");

            // Only the added token's Kind is tested, so a Void token added at any coordinate
            // qualifies and every other kind is ignored.
            if (e.TokenNew.Kind == TokenKind.Void)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }

        #endregion
    }
}
