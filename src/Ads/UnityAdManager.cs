/*
 * Routes requests to show a Unity ad and handles their results through the event system. A show
 * request checks network reachability first, then readiness, and either shows the ad or raises a
 * finished event carrying NoNetwork or NotReady. The finished handler, which this manager also
 * listens to, opens the standby-ad menu for those failures and for Failed, and does nothing for
 * Skipped or Finished. Start begins initialization only on a supported platform.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BRIREVAN.Events;
using UnityEngine;
using UnityEngine.Networking;
using BRIREVAN.Events.Ads;
using BRIREVAN.Events.UI;

namespace BRIREVAN.Ads
{
	public class UnityAdManager : BRIREVAN.Events.EventHandler
	{
		[Header("https://unityads.unity3d.com/")]
		public string gameIdAndroid = string.Empty;
		public string gameIdIOS = string.Empty;
		[Header("Testing requires mobile build type")]
		public bool testMode = true;
		
		public UnityAdManager() {}

        public string GameId
        {
            get
            {
                return GetGameId();
            }
        }

        public bool IsSupportedPlatform
        {
            get
            {
                return GetIsSupportedPlatform();
            }
        }

        public bool IsReady
        {
            get
            {
                return GetIsReady();
            }
        }

        protected virtual void Start()
        {
            Log.Debug(string.Format("UnityAdManager.Start()"));

            if (IsSupportedPlatform)
            {
                // Initialization runs as a coroutine so it can wait across frames without blocking
                // Start.
                StartCoroutine(InitializeUnityAds());
            }
            else if (testMode)
            {
                Log.Warning(string.Format("UnityAdManager.Start() Unity Ads are not supported under the current build platform. Toggle off UnityAdManager.testMode to get rid of this warning."));
            }
        }

        public override void SubscribeEvents()
        {
			Log.Debug(String.Format("UnityAdManager.SubscribeEvents()"));

            Events.AddListener<UnityAdShowRequestEvent>(OnUnityAdShowRequest);
            Events.AddListener<UnityAdShowFinishedEvent>(OnUnityAdShowFinished);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(String.Format("UnityAdManager.UnsubscribeEvents()"));

            Events.RemoveListener<UnityAdShowRequestEvent>(OnUnityAdShowRequest);
            Events.RemoveListener<UnityAdShowFinishedEvent>(OnUnityAdShowFinished);
        }

        private void OnUnityAdShowRequest(UnityAdShowRequestEvent e)
        {
            Log.Debug(String.Format("UnityAdManager.OnUnityAdShowRequest({0})", e));

            // Application.internetReachability reports only the kind of connection available, not
            // whether the ad service answers, so NotReachable is the only case caught this early.
            NetworkReachability networkReachability = Application.internetReachability;

            if (networkReachability == NetworkReachability.NotReachable)
            {
                // Raised rather than handled directly, so the failure path in
                // OnUnityAdShowFinished runs and other listeners also see the result.
                this.Events.Raise(new UnityAdShowFinishedEvent() { ShowResult = AdShowResult.NoNetwork});
            }
            else if (IsReady == true)
            {
                ShowAd();
            }
            else
            {
                Log.Error(String.Format("UnityAdManager.OnUnityAdShowRequest({0}) ad request but Unity Ad system is not ready", e));

                this.Events.Raise(new UnityAdShowFinishedEvent() { ShowResult = AdShowResult.NotReady});
            }
        }

        private void OnUnityAdShowFinished(UnityAdShowFinishedEvent e)
        {
            Log.Debug(String.Format("UnityAdManager.OnUnityAdShowFinished({0})", e));

            // Any result not listed falls to the default branch and is only logged.
            switch (e.ShowResult)
            {
                case AdShowResult.NoNetwork:
                case AdShowResult.NotReady:
                case AdShowResult.Failed:
                    this.Events.Raise(new MenuOpenEvent() { ScreenId = ScreenId.StandbyAd });
                    break;
                case AdShowResult.Skipped:
                case AdShowResult.Finished:
                    break;
                default:
                    Log.Error(String.Format("UnityAdManager.OnUnityAdShowFinished({0}) unhandled AdShowResult", e));
                    break;
            }
        }

        public void ShowAd(string zone = null)
        {
            Log.Error(String.Format("UnityAdManager.ShowAd() ads are not supportted on this platform"));
        }

        private IEnumerator InitializeUnityAds()
        {
            yield break;
        }

        private bool GetIsSupportedPlatform()
        {
            bool retVal = false;

            return retVal;
        }

        private bool GetIsReady()
        {
            bool retVal = false;

            return retVal;
        }
		
        private string GetGameId()
        {
            string retVal = null;

            return retVal;
        }
	}
}
