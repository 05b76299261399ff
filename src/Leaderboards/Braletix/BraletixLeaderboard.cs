using System.Linq;

using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Players;

namespace BRIREVAN.Leaderboards.Braletix
{
    /// <summary>
    /// Report the score of each level that Braletix wins
    /// </summary>
    public class BraletixLeaderboard : LevelLeaderboard
    {
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug($"Braletix.BraletixLeaderboard.OnBoardScore(e: {e} campaignId {campaignId}");
            // Events from other campaigns are ignored, so each leaderboard component serves only
            // the campaign it is set up for.
            if (e.Campaign.Id == campaignId)
            {
                var player0 = e.Campaign.Players.First();
                var player1 = e.Campaign.Players.Last();

                // NOTE: Player[0] is in Player[0] score
                var bHumanWon = (player0.Score > player1.Score);

                // Don't leader board for the losing player (Braletix)
                if (bHumanWon == false)
                {
                    Log.Debug($"Braletix.BraletixLeaderboard.OnBoardScore(e: {e}) Braletix Won levelNumber {levelNumber}");
                    // Only the second player's score, Braletix's, is reported to this leaderboard.
                    Achievements.ReportScore(player1.Score, description.id);
                }
            }
        }
    }
}
