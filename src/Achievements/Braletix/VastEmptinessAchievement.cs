/*
 * Unlocks at level-up when every point of the board's match region holds a Void token.
 */
using System.Linq;
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Braletix
{
    public class VastEmptinessAchievement : LevelUpAchievement
    {
        #region Event Handlers
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Braletix.VastEmptinessAchievement.OnBoardLevelUp(e: {e})");

            var matchRegion = e.Board.MatchRegion;
            var tokens = e.Board.Tokens;
            var count = 0;

            // Counts leading Void points and stops at the first non-Void one, so count equals the
            // region size only when all of them are Void. An empty region gives 0 == 0 and
            // unlocks.
            foreach (var point in matchRegion)
            {
                if (tokens[point].Kind != TokenKind.Void)
                {
                    break;
                }

                ++count;
            }

            if (count == matchRegion.Count)
            {
                Achievements.UnlockAchievement(description.id);
            }
        }
        #endregion
    }
}
