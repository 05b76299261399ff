/*
 * Adds progress toward the achievement for each board match event that holds matches along both
 * axes. Each match is classed by the board's MatchAxis: File counts as vertical and any other axis
 * as horizontal.
 */
using BRIREVAN.Events;
using UnityEngine;

namespace BRIREVAN.Achievements.Core
{
    public class CrossMatchAchievement : AchievementHandler
    {
        public int matchesToMake = 5;

        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"CrossMatchAchievement.SubscribeEvents()");

            base.SubscribeEvents();
            Events.AddListener<BoardMatchEvent>(OnBoardMatch);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"CrossMatchAchievement.UnsubscribeEvents()");

            base.UnsubscribeEvents();
            Events.RemoveListener<BoardMatchEvent>(OnBoardMatch);
        }

        private void OnBoardMatch(BoardMatchEvent e)
        {
            Log.Debug($"CrossMatchAchievement.OnBoardMatch({e}");

            int horizontalMatches = 0;
            int verticalMatches = 0;

            foreach (var match in e.Matches)
            {
                if (e.Board.MatchAxis(match) == BoardAxis.File)
                {
                    ++verticalMatches;
                }
                else
                {
                    ++horizontalMatches;
                }
            }

            // Only care when we have matches along both axes.
            if (verticalMatches * horizontalMatches > 0)
            {
                // Progress is the event's match count as a percent of matchesToMake, so 3 matches
                // against the default 5 give 60. The division is done in double so it is not
                // truncated, and every match in the event counts, not only those along one axis.
                var percent = e.Matches.Count / (double)matchesToMake * 100;
                Achievements.IncrementAchievement(description.id, percent);
            }

        }
        #endregion
    }
}
