using UnityEngine.SocialPlatforms.Impl;

namespace BRIREVAN.Leaderboards
{
    /// <summary>
    /// A leaderboard entry as the platforms, the leaderboard view and the demo player see it.
    /// LeaderboardScore is the implementation.
    /// </summary>
    public interface ILeaderboardScore
    {
        #region properties

        string ID { get; }

        /// <summary>
        /// 1 based; the platforms set it after ranking a board.
        /// </summary>
        int Rank { get; set; }

        long Value { get; }

        string UserName { get; }

        int Moves { get; }

        int Stars { get; }

        bool HasRecording { get; }

        string FilenameRecording { get; }

        ulong HandleUGC { get; }

        #endregion properties

        #region methods

        Score Score();

        string Serialize(bool prettyPrint = true);

        #endregion methods
    }
}
