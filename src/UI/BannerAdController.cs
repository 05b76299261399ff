/*
 * Shows and hides a banner-ad container in response to banner show and hide events, and hides it
 * whenever the component is enabled.
 */
using System;

using UnityEngine;
using BRIREVAN.Events;

namespace BRIREVAN.UI
{
	public class BannerAdController : BRIREVAN.Events.EventHandler
	{
		public GameObject container;
		
		public BannerAdController() {}

        protected override void OnEnable()
        {
            Log.Debug(string.Format("BannerAdController.OnEnable()"));

            base.OnEnable();
            // Runs after base.OnEnable, so the banner starts hidden each time the component
            // becomes enabled, until a show event arrives.
            ToggleContainer(false);
        }
		
		public override void SubscribeEvents()
        {
            Log.Debug(string.Format("BannerAdController.SubscribeEvents()"));

			Events.AddListener<BannerAdShowEvent>(OnBannerAdShow);
			Events.AddListener<BannerAdHideEvent>(OnBannerAdHide);
		}

		public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("BannerAdController.UnsubscribeEvents()"));

			Events.RemoveListener<BannerAdShowEvent>(OnBannerAdShow);
			Events.RemoveListener<BannerAdHideEvent>(OnBannerAdHide);
		}

		private void OnBannerAdShow(BannerAdShowEvent e)
        {
            Log.Debug(string.Format("BannerAdController.OnBannerAdShow({0})", e));

			ToggleContainer(true);
		}

		private void OnBannerAdHide(BannerAdHideEvent e)
        {
            Log.Debug(string.Format("BannerAdController.OnBannerAdHide({0})", e));

            ToggleContainer(false);
		}
		
		private void ToggleContainer(bool visible)
		{
            // A missing container is logged as an error instead of throwing, so show and hide
            // events change nothing until one is assigned.
            if (container == null)
            {
                Log.Error(string.Format("BannerAdController.ToggleContainer() no container is assigned"));
            }
            else
            {
                container.SetActive(visible);
            }
		}
	}
}
