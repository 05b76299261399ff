/*
 * Request raised when a leaderboard row's playback is chosen, carrying the score and the kind of
 * leaderboard it came from; ToString appends both to the base command text.
 */
using UnityEngine;
using BRIREVAN.Commands;

namespace BRIREVAN.Leaderboards
{
    public class LeaderboardPlaybackScoreRecordingEvent : CommandEvent
    {
        #region properties

        public LeaderboardKind LeaderboardKind
        {
            get;
            set;
        }

        public ILeaderboardScore LeaderboardScore;

        #endregion properties

        #region methods

        public override string ToString()
        {
            return string.Format("{0}, LeaderboardKind {1}, LeaderboardScore {2}, ", base.ToString(), LeaderboardKind, LeaderboardScore);
        }

        #endregion methods
    }
}
