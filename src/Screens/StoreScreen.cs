/*
 * Store screen that logs its activation and exposes handlers for the remove-ads and
 * restore-purchases buttons, each receiving the pressed Button.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Screens
{
    public class StoreScreen : BRIREVAN.UI.Screen
    {
        //---------------------------------------------------
        protected override void OnEnable()
        {
            Log.Debug(string.Format("StoreScreen.OnEnable() this={0}", this));
            base.OnEnable();
        }

        //---------------------------------------------------
        public void OnRemoveAds(Button sender)
        {
        }
        //---------------------------------------------------
        public void OnRestorePurchases(Button sender)
        {
        }
    }
}
