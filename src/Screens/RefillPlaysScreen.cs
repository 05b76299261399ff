/*
 * Screen whose watch-ad handler raises a UnityAdShowRequestEvent on EventManager.Instance and
 * takes no further action itself.
 */
using BRIREVAN.Ads;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;
using BRIREVAN.Localization;

namespace BRIREVAN.Screens
{
    public class RefillPlaysScreen : BRIREVAN.UI.Screen
    {
        //---------------------------------------------------
        public void OnWatchAd()
        {
            Log.Debug(string.Format("RefillPlaysScreen.OnWatchAd()"));
            EventManager.Instance.Raise(new BRIREVAN.Events.Ads.UnityAdShowRequestEvent());
        }
    }
}
