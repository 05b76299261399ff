/*
 * Command event that asks for a range of scores from one leaderboard. It holds a Leaderboard
 * description whose title and score list feed Title and Count, and those read as an empty string
 * and 0 until it is assigned. The constructor sets the inherited Id and the kind and defaults the
 * range to entries 1 through 20.
 */
using UnityEngine;
using BRIREVAN.Commands;
using BRIREVAN.SocialPlatforms;

namespace BRIREVAN.Leaderboards
{
    public class LoadLeaderboardScoresEvent : CommandEvent
    {
        #region properties

        public LeaderboardKind Kind
        {
            get;
            set;
        }

        public string Title
        {
            get
            {
                if (Leaderboard != null)
                {
                    return Leaderboard.title;
                }

                return string.Empty;
            }
        }

        public LeaderboardSerializer Leaderboard
        {
            get;
            set;
        }

        public int StartRange
        {
            get;
            set;
        }

        public int EndRange
        {
            get;
            set;
        }

        public int TotalEntries
        {
            // Stays 0 until something assigns it, since the constructor does not.
            get;
            set;
        }

        public int Count
        {
            get
            {
                if (Leaderboard != null)
                {
                    return Leaderboard.scores.Count;
                }

                return 0;
            }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// LoadLeaderboardScoresEvent constructor
        /// </summary>
        /// <param name="id">identifier of the leaderboard</param>
        public LoadLeaderboardScoresEvent(string id, LeaderboardKind kind)
        {
            // Id is inherited from the command event base.
            Id = id;
            Kind = kind;

            // The default range starts at entry 1 and covers 20 entries.
            StartRange = 1;
            EndRange = 20;
        }

        public override string ToString()
        {
            return string.Format("{0}, Id {1}, Kind {2}, Title {3}, StartRange {4}, EndRange {5}, TotalEntries {6}, Count {7}", base.ToString(), Id, Kind, Title, StartRange, EndRange, TotalEntries, Count);
        }

        #endregion methods
    }
}
