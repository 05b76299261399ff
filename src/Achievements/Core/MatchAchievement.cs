/*
 * Adds progress toward the achievement on every board match event, in proportion to how many
 * matches the event holds.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Core
{
    public class MatchAchievement : AchievementHandler
    {
        public int matchesToMake = 5;

        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"MatchAchievement.SubscribeEvents() matchesToMake={matchesToMake}");

            base.SubscribeEvents();
            Events.AddListener<BoardMatchEvent>(OnBoardMatch);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"MatchAchievement.UnsubscribeEvents() matchesToMake={matchesToMake}");

            base.UnsubscribeEvents();
            Events.RemoveListener<BoardMatchEvent>(OnBoardMatch);
        }

        private void OnBoardMatch(BoardMatchEvent e)
        {
            Log.Debug($"MatchAchievement.OnBoardMatch({e}");

            // Percent is the match count over matchesToMake times 100, computed in double. 2
            // matches against the default 5 send 40, and each event sends its own share.
            var percent = e.Matches.Count / (double)matchesToMake * 100;
            Achievements.IncrementAchievement(description.id, percent);
        }
        #endregion
    }
}
