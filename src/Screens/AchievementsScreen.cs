/*
 * Builds one badge per achievement handler whenever the screen is shown, and destroys them all
 * when it is hidden. Enabling calls AssignBadges, which first clears any existing badges and then
 * instantiates badgePrefab under badgePanel for each handler in the
 * Achievements.achievementHandlers dictionary. The reset callback calls
 * Achievements.ResetAchievements and then rebuilds the badges from the handlers again.
 */
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Localization;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Achievements;
using TMPro;

namespace BRIREVAN.Screens
{
    public class AchievementsScreen : BRIREVAN.UI.Screen
    {
        // ------------------------------------------------------------------
        // Member variables
        // ------------------------------------------------------------------

        // Assign in inspector

        public GameObject badgePrefab;
        /// <summary>
        /// Parent for the spawned badges. RemoveBadges only searches this screen's own children, so
        /// the panel must sit beneath this screen's transform for old badges to be found and
        /// destroyed.
        /// </summary>
        public GameObject badgePanel;

        // ------------------------------------------------------------------
        #region MONOBEHAVIOUR METHODS
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------

        protected override void OnEnable()
        {
            Log.Debug(string.Format("AchievementsScreen.OnEnable() this={0}", this));
            base.OnEnable();
            AssignBadges();
        }

        // ------------------------------------------------------------------

        protected override void OnDisable()
        {
            Log.Debug(string.Format("AchievementsScreen.OnDisable() this={0}", this));
            base.OnDisable();
            // Badges are destroyed on every disable, so the next enable starts from an empty
            // panel.
            RemoveBadges();
        }


        #endregion
        // ------------------------------------------------------------------
        #region UI CALLBACKS
        // ------------------------------------------------------------------

        public void OnReset()
        {
            Log.Debug(string.Format("AchievementsScreen.Reset()"));
            Achievements.ResetAchievements();
            // The rebuild clears the old badges and creates fresh ones bound to the same handlers.
            AssignBadges();
        }
        #endregion
        // ------------------------------------------------------------------



        // ------------------------------------------------------------------
        #region PRIVATE METHODS
        // ------------------------------------------------------------------

        private void RemoveBadges()
        {
            Log.Debug(string.Format("AchievementsScreen.RemoveBadges() this={0}", this));
            // The true argument includes inactive children, so hidden badges are removed too.
            AchievementBadge[] badges = transform.GetComponentsInChildren<AchievementBadge>(true);
            foreach (AchievementBadge badge in badges)
            {
                Log.Debug(string.Format("AchievementsScreen.RemoveBadges() badge={0}", badge));
                // DestroyImmediate removes each badge at once. Destroy would wait until the end of
                // the frame, so a rebuild in the same call, as in AssignBadges or OnReset, would
                // briefly leave old and new badges side by side.
                DestroyImmediate(badge.gameObject);
            }
        }

        private void AssignBadges()
        {
            Log.Debug(string.Format("AchievementsScreen.AssignBadges() this={0}", this));
            RemoveBadges();

            // The handlers are copied into a list first, so the instantiation loop works from this
            // snapshot rather than from the dictionary's live value collection.
            List<AchievementHandler> achievementHandlers = new List<AchievementHandler>();
            foreach (AchievementHandler achievementHandler in Achievements.achievementHandlers.Values)
            {
                Log.Debug(string.Format("AchievementsScreen.AssignBadges() adding achievementHandler"));
                achievementHandlers.Add(achievementHandler);
            }

            // With an empty dictionary no badges are created and the panel stays empty.
            foreach (AchievementHandler achievementHandler in achievementHandlers)
            {
                GameObject badge = Instantiate(badgePrefab);
                AchievementBadge achievementBadge = badge.GetComponent<AchievementBadge>();
                // SetParent keeps the world transform by default, which can change the local scale
                // under a scaled canvas; the scale is therefore reset to one right after.
                achievementBadge.transform.SetParent(badgePanel.transform);
                achievementBadge.transform.localScale = Vector3.one;
                achievementBadge.AchievementHandler = achievementHandler;
                Log.Debug(string.Format("AchievementsScreen.AssignBadges() adding badge for achievementHandler=achievementHandler.Id={0}", achievementHandler.Id));
            }

        }


        #endregion

    }
}
