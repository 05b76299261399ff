/*
 * Static helpers that route achievement and score reports by checking whether Game Center is the
 * active Unity social platform and the player is running on iPhone or tvOS. Each method computes
 * that platform check itself. Only ReportAchievement has a fallback: on any other platform it
 * sends progress through Unity's Social API. ResetAchievements and ReportScore have no branch
 * other than the Game Center one.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace BRIREVAN.SocialPlatforms.IOS
{
    public class AchievementReporter
    {
        /// <summary>
        /// Native bindings; the "__Internal" library name makes them resolve against code linked
        /// statically into the iOS player binary rather than a separate library.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void _ReportAchievement(string achievementId, float progress, bool showsCompletionBanner);

        [DllImport("__Internal")]
        private static extern void _ResetAchievements();

        [DllImport("__Internal")]
        private static extern void _ReportScore(string score, string leaderboardId);

        public static void ReportAchievement(string achievementId, float progress, bool showsCompletionBanner)
        {
            var isIOS = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS;

            if (Social.Active is UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform && isIOS)
            {
            }
            else
            {
                // Reached on every platform that is not Game Center on iPhone or tvOS; the null
                // callback means the outcome of the report is not observed.
                Social.ReportProgress(achievementId, progress, null);
            }
        }

        public static void ResetAchievements()
        {
            var isIOS = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS;

            if (Social.Active is UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform && isIOS)
            {
            }
        }

        public static void ReportScore(string leaderboardId, long score)
        {
            var isIOS = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS;

            if (Social.Active is UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform && isIOS)
            {
            }
        }
    }
}
