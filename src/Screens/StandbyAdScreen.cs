/*
 * Screen that shows a countdown notice and then reports an ad show as finished. On enable, it
 * hides the back button and shows the notice. It starts the countdown coroutine unless a countdown
 * has already started. The coroutine updates the notice each second, then calls OnDone and swaps
 * the notice for the back button. OnDisable clears the flag so the next enable runs a new
 * countdown.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Screens
{
    public class StandbyAdScreen : BRIREVAN.UI.Screen
    {
        public Text textNotice;
        public GameObject backButton;

        /// <summary>
        /// Set when the countdown begins and cleared in OnDisable, so enabling again while the flag
        /// is set starts no second coroutine.
        /// </summary>
        private bool initialized = false;

        //---------------------------------------------------
        protected override void OnEnable()
        {
            Log.Debug(string.Format("StandbyAdScreen.OnEnable() this={0}", this));
            base.OnEnable();

            backButton.SetActive(false);
            textNotice.gameObject.SetActive(true);

            if (!initialized)
            {
                StartCoroutine(AnimateStandbyAd());
            }
        }

        //---------------------------------------------------
        protected override void OnDisable()
        {
            Log.Debug(string.Format("StandbyAdScreen.OnDisable() this={0}", this));
            base.OnDisable();
            initialized = false;
        }

        //---------------------------------------------------
        public virtual void OnDone()
        {
            Log.Debug(string.Format("StandbyAdScreen.OnDone()"));
            // Reports the show as Finished through the same event type as a completed ad.
            Events.Raise(new BRIREVAN.Events.Ads.UnityAdShowFinishedEvent() { ShowResult = BRIREVAN.Ads.AdShowResult.Finished });
        }

        //---------------------------------------------------
        IEnumerator AnimateStandbyAd()
        {
            Log.Debug(string.Format("StandbyAdScreen.AnimateStandbyAd()"));

            int delay = 30;

            delay = 5;

            initialized = true;
            string countdown = BRIREVAN.Localization.LocalizedTextIO.Text(BRIREVAN.Localization.LocalizationKey.PleaseWaitXSeconds, "Please wait {0} seconds").Text;
            // Counts i from delay down to 1. With delay 5, the notice reads 5, 4, 3, 2, 1 at
            // one-second steps, and OnDone follows about five seconds after the start.
            for (int i = delay; i > 0; i--)
            {
                textNotice.text = string.Format(countdown, i);
                yield return WaitFor.Seconds(1f);
            }
            OnDone();
            backButton.SetActive(true);
            textNotice.gameObject.SetActive(false);
        }
    }
}
