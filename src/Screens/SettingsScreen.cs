/*
 * Settings screen that mirrors stored application settings onto toggles and writes user changes
 * back. OnEnable removes the language dropdown. When achievements are enabled, it also relabels
 * the social login toggle for the active platform. It then copies each setting from
 * Game.ApplicationSettings onto its toggle. Each toggle handler compares the toggle with the
 * stored value and acts only when they differ: it assigns the matching Game property and calls
 * Game.SaveSettings. A call with nothing changed therefore saves nothing, for example one
 * triggered by OnEnable setting isOn. ResetTips clears the viewed-tips record and raises a tip
 * reset command.
 */
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Screens
{
    public class SettingsScreen : BRIREVAN.UI.Screen
    {
        public TMP_Dropdown dropdownLanguage;
        public Toggle checkboxShowBackgroundAnimations;
        public Toggle checkboxShowScore;
        public Toggle checkboxShowTips;
        public Toggle checkboxAllowAnonymousUsageStats;
        public Toggle checkboxSocialPlatformLogin;
        public Toggle checkboxRunInBackground;

        /// <summary>
        /// Index of the last language applied through OnLanguage. It starts at 0, so choosing the
        /// first entry before any other makes no change.
        /// </summary>
        private int languageIndex;

        /// <summary>
        /// Maps dropdown positions to language codes. OnLanguage indexes it with the dropdown
        /// value, so its order must match the dropdown's options.
        /// </summary>
        protected List<BRIREVAN.Localization.LanguageCode> supportedLanguages = new List<BRIREVAN.Localization.LanguageCode>();

        //---------------------------------------------------
        protected override void OnEnable()
        {
            Log.Debug(string.Format("SettingsScreen.OnEnable()"));
            base.OnEnable();
            // The dropdown object is destroyed within this call and the reference cleared, so this
            // branch runs only on the first enable.
            if (dropdownLanguage != null)
            {
                DestroyImmediate(dropdownLanguage.gameObject);
                dropdownLanguage = null;
            }

            // The login toggle is relabeled and set only when the product has the Achievements
            // flag. For a platform other than Game Center or Google Play Games, its label is left
            // unchanged.
            if (BRIREVAN.Products.Product.Instance.ProductSettings.productFlags.HasFlag(ProductFlags.Achievements))
            {
                if (Achievements.ActiveSocialPlatform == SocialPlatform.GameCenter)
                {
                    // The label component is looked up on the toggle's own transform.
                    TMP_Text text = checkboxSocialPlatformLogin.transform.GetComponent<TMP_Text>();
                    var loc = BRIREVAN.Localization.LocalizedTextIO.Text(
                        BRIREVAN.Localization.LocalizationKey.CheckboxSocialPlatformLoginGameCenter,
                        "login to Game Center");
                    text.text = loc.Text;
                }
                else if (Achievements.ActiveSocialPlatform == SocialPlatform.GooglePlayGames)
                {
                    TMP_Text text = checkboxSocialPlatformLogin.transform.GetComponent<TMP_Text>();
                    var loc = BRIREVAN.Localization.LocalizedTextIO.Text(
                        BRIREVAN.Localization.LocalizationKey.CheckboxSocialPlatformLoginGooglePlayGames,
                        "login to Google Play");
                    text.text = loc.Text;
                }

                if (checkboxSocialPlatformLogin != null)
                {
                    // Shows Game.AutoAuthenticate, the property that OnSocialPlatformLogin writes.
                    checkboxSocialPlatformLogin.isOn = Game.AutoAuthenticate;
                }
            }
            checkboxShowBackgroundAnimations.isOn = Game.ApplicationSettings.ShowBackgroundAnimations;
            checkboxShowScore.isOn = Game.ApplicationSettings.ShowScore;
            checkboxShowTips.isOn = Game.ApplicationSettings.ShowTips;
            // The toggle means consent while the setting means disabled, so it shows the inverse:
            // AnalyticsDisabled true leaves the box unchecked.
            checkboxAllowAnonymousUsageStats.isOn = !Game.ApplicationSettings.AnalyticsDisabled;
            checkboxRunInBackground.isOn = Game.ApplicationSettings.RunInBackground;
        }


        //---------------------------------------------------
        public void ResetTips()
        {
            Log.Debug(string.Format("SettingsScreen.ResetTips()"));
            // Removing the ViewedTips key forgets which tips were seen. The command event that
            // follows is raised with Handled set to true.
            Settings.Remove(SettingsKey.ViewedTips);

            {
                BRIREVAN.Tips.TipResetCommandEvent evt = new BRIREVAN.Tips.TipResetCommandEvent();
                evt.Handled = true;
                Events.Raise(evt);
            }
        }
        //---------------------------------------------------
        /// <summary>
        /// Called when toggle value changed
        /// </summary>
        public void OnSocialPlatformLogin()
        {
            // The guard reads Game.ApplicationSettings.AutoAuthenticate while the write goes
            // through Game.AutoAuthenticate; a save happens only on a difference.
            if (Game.ApplicationSettings.AutoAuthenticate != checkboxSocialPlatformLogin.isOn)
            {
                Log.Debug(string.Format("SettingsScreen.OnSocialPlatformLogin()"));
                Game.AutoAuthenticate = checkboxSocialPlatformLogin.isOn;
                Game.SaveSettings();
            }
        }
        //---------------------------------------------------
        /// <summary>
        /// Called when toggle value changed
        /// </summary>
        public void OnShowBackgroundAnimations()
        {
            if (Game.ApplicationSettings.ShowBackgroundAnimations != checkboxShowBackgroundAnimations.isOn)
            {
                Log.Debug(string.Format("SettingsScreen.OnShowBackgroundAnimations()"));
                Game.ShowBackgroundAnimations = checkboxShowBackgroundAnimations.isOn;
                Game.SaveSettings();
            }
        }
        //---------------------------------------------------
        /// <summary>
        /// Called when toggle value changed
        /// </summary>
        public void OnShowScore()
        {
            // This log runs on every call, before the guard.
            Log.Debug(string.Format("SettingsScreen.OnShowScore() checkboxShowScore.isOn {0}", checkboxShowScore.isOn));
            if (Game.ApplicationSettings.ShowScore != checkboxShowScore.isOn)
            {
                Log.Debug(string.Format("SettingsScreen.OnShowScore()"));
                Game.ShowScore = checkboxShowScore.isOn;
                Game.SaveSettings();
            }
        }
        //---------------------------------------------------
        /// <summary>
        /// Called when toggle value changed
        /// </summary>
        public void OnShowTips()
        {
            if (Game.ApplicationSettings.ShowTips != checkboxShowTips.isOn)
            {
                Log.Debug(string.Format("SettingsScreen.OnShowTips()"));
                Game.ShowTips = checkboxShowTips.isOn;
                Game.SaveSettings();
            }
        }
        //---------------------------------------------------
        /// <summary>
        /// Called when toggle value changed
        /// </summary>
        public void OnAllowAnonymousUsageStats()
        {
            // Both sides are negated forms. Example: with the box checked, the target is !true =
            // false. If AnalyticsDisabled is already false, nothing is saved; if it is true, it
            // becomes false and is saved.
            if (Game.ApplicationSettings.AnalyticsDisabled != !checkboxAllowAnonymousUsageStats.isOn)
            {
                Log.Debug(string.Format("SettingsScreen.OnAllowAnonymousUsageStats()"));
                Game.AnalyticsDisabled = !checkboxAllowAnonymousUsageStats.isOn;
                Game.SaveSettings();
            }
        }
        //---------------------------------------------------
        /// <summary>
        /// Called when toggle value changed
        /// </summary>
        public void OnRunInBackground()
        {
            if (Game.ApplicationSettings.RunInBackground != checkboxRunInBackground.isOn)
            {
                Log.Debug(string.Format("SettingsScreen.OnRunInBackground()"));
                Game.RunInBackground = checkboxRunInBackground.isOn;
                Game.SaveSettings();
            }
        }
        //---------------------------------------------------
        public void OnLanguage(TMP_Dropdown sender)
        {
            Log.Debug(string.Format("SettingsScreen.OnLanguage(sender: {0}) sender.value={1}", sender, sender.value));
            // Only a changed index switches the language, to the code at that position of
            // supportedLanguages. The list must therefore hold at least sender.value + 1 entries.
            if (sender.value != languageIndex)
            {
                languageIndex = sender.value;
                BRIREVAN.Localization.LocalizationManager.LanguageCode = supportedLanguages[languageIndex];
            }
        }
    }
}
