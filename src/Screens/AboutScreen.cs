/*
 * Whenever this screen is enabled, it runs the base screen's enable logic and then puts a
 * localized team name into the main text. The substitution uses the text's own content as the
 * format string, so the inspector text is expected to contain a {0} placeholder.
 */
using BRIREVAN.Events;
using BRIREVAN.Localization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BRIREVAN.Screens
{
    public class AboutScreen : BRIREVAN.UI.Screen
    {
        // ------------------------------------------------------------------
        // Member variables
        // ------------------------------------------------------------------

        // Assign in inspector

        public TMP_Text textMain;

        // ------------------------------------------------------------------
        #region MONOBEHAVIOUR METHODS
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------

        protected override void OnEnable()
        {
            Log.Debug(string.Format("AboutScreen.OnEnable()"));
            base.OnEnable();
            Localize();
        }

        // ------------------------------------------------------------------

        protected virtual void Localize()
        {
            Log.Debug(string.Format("AboutScreen.Localize()"));
            string teamName = LocalizedTextIO.Text("TextTeam", "The Northwind Team", true).Text;
            // The result replaces the format string itself, so after the first enable the
            // placeholder is gone. Later enables leave the text unchanged as long as the team name
            // holds no braces.
            textMain.text = string.Format(textMain.text, teamName);
        }
        #endregion
        // ------------------------------------------------------------------
    }
}
