/*
 * Reports a Braletix level result to that level's own leaderboard when the human player wins it.
 * The leaderboard ID comes from the campaign's current level, and levels without an ID are
 * skipped. A win needs the first player's score to be strictly greater than the last player's. A
 * winning score is also sent to a perfect-game leaderboard when neither the Grab nor the Sacrifice
 * flag is set and the score reaches the level's design score.
 */
using System.Linq;
using UnityEngine;
using BRIREVAN.Achievements;
using BRIREVAN.Events;
using BRIREVAN.Localization;
using BRIREVAN.Players.Braletix;
using BRIREVAN.Extensions;


namespace BRIREVAN.Leaderboards.Braletix
{
    public class LevelLeaderboardLoader : Leaderboards.LevelLeaderboardLoader
    {
        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            string leaderboardId = e.Campaign.Level.LeaderboardId;
            Log.Debug($"Braletix.LevelLeaderboardLoader.OnBoardLevelUp(e: {e}) leaderboardId={leaderboardId}");

            if (string.IsNullOrEmpty(leaderboardId) == false)
            {
                var player0 = (Player)e.Campaign.Players.First();
                var player1 = (Player)e.Campaign.Players.Last();

                // NOTE: Player[0] is in Player[0] score
                var bHumanWon = (player0.Score > player1.Score);

                // Don't leader board the losing player'
                if (bHumanWon == true)
                {
                    Log.Debug($"Braletix.LevelLeaderboardLoader.OnBoardScore(e: {e}) leaderboardId {leaderboardId}");
                    Achievements.ReportScore(player0.Score, leaderboardId);

                    // Perfect game is score >= design score, no grab, no sacrifice
                    if (player0.PlayerStats.HasFlag(BRIREVAN.Players.Braletix.PlayerStats.Grab) == false && player0.PlayerStats.HasFlag(BRIREVAN.Players.Braletix.PlayerStats.Sacrifice) == false && player0.Score >= e.Campaign.Level.DesignScore)
                    {
                        Debug.Log($"LevelLeaderboardLoader.OnBoardLevelUp(e: {e}) leaderboardId={leaderboardId} reporting perfect game");
                        // The group enum's name is appended after an underscore, so a level ID of
                        // L5 targets L5_Perfect.
                        string perfectLeaderboardId = $"{leaderboardId}_{LeaderboardGroup.Perfect.ToString()}";
                        // This report sends the campaign's Player score, while the level report
                        // above sends the first player's score.
                        Achievements.ReportScore(e.Campaign.Player.Score, perfectLeaderboardId);
                    }
                }
                // Player (Braletix) won
                else
                {
                    Log.Debug($"Braletix.LevelLeaderboardLoader.OnBoardScore(e: {e}) leaderboardId={leaderboardId} player lost, not reporting player score");
                }
            }
        }
    }
}
