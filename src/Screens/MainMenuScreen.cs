/*
 * On each activation, raises a hint naming the current campaign level by number and caption, with
 * its design score in thousands.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;

namespace BRIREVAN.Screens
{
    public class MainMenuScreen : BRIREVAN.UI.Screen
    {
        //---------------------------------------------------
        protected override void OnEnable()
        {
            Log.Debug(string.Format("MainMenuScreen.OnEnable() this={0}", this));
            base.OnEnable();
            HintEvent evt = new HintEvent();
            evt.Sender = this;

            int level = Game.Campaign.Level.Number;
            string title = Game.Campaign.Level.Caption;
            int score = Game.Campaign.Level.DesignScore;

            // Example: level 3 captioned Dunes with DesignScore 12500 gives "3. Dunes (12.5k)";
            // dividing by 1000f keeps the fraction that integer division would drop.
            evt.Hint = string.Format("{0}. {1} ({2}k)", level, title, (score / 1000f).ToString());
            EventManager.Instance.Raise(evt);
        }
    }
}
