/*
 * Base for components that report scores to one leaderboard. It holds the inspector-set
 * leaderboard description and group, exposes the leaderboard ID and the shared AchievementManager
 * instance, and registers no events itself.
 */
using UnityEngine;
using BRIREVAN.SocialPlatforms;
using BRIREVAN.Achievements;
using BRIREVAN.Events;

namespace BRIREVAN.Leaderboards
{
    public class LeaderboardHandler : EventHandler
    {
        #region fields

        /// <summary>
        /// The platform specific leaderboard.
        /// </summary>
        public LeaderboardSerializer description;

        public LeaderboardGroup group;

        #endregion fields

        #region properties

        public AchievementManager Achievements
        {
            get { return AchievementManager.Instance; }
        }

        /// <summary>
        /// Gets the leaderboard identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id
        {
            get { return description.id; }
        }
        #endregion properties

        #region subscriptions

        /// <summary>
        /// Left empty so subclasses add only the listeners they need.
        /// </summary>
        public override void SubscribeEvents()
        {
        }

        public override void UnsubscribeEvents()
        {
        }
        #endregion
    }
}
