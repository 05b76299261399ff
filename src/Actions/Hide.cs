/*
 * Hides a named object, either by deactivating it or by fading its CanvasGroup out over Duration
 * seconds with DOTween.
 */
using System;

using UnityEngine;

using DG.Tweening;

namespace BRIREVAN.Actions
{
    public class Hide : Action
    {
		public Hide() {}

		public override void ByName(string name)
        {
            Log.Debug(string.Format("Hide.ByName(name: {0})", name));

            GameObject item = FindGameObject(name);
            if (item != null)
            {
                // Only the presence of the "disable" key matters, not its value. Deactivation is
                // immediate and skips the fade.
                if ((Options != null) && Options.ContainsKey("disable"))
                {
                    item.SetActive(false);
                }
                else
                {
                    CanvasGroup canvasGroup = item.GetComponent<CanvasGroup>();
                    if (canvasGroup != null)
                    {
                        // The tween changes alpha only, so the object stays active.
                        canvasGroup.DOFade(0.0f, Duration);
                    }
                    else
                    {
                        Log.Warning(string.Format("Hide.ByName(name: {0}) CanvasGroup not found. Cannot hide.", name));
                    }
                }
            }
            else
            {
                Log.Warning(string.Format("Hide.ByName(name: {0}) name not found. Cannot hide.", name));
            }
        }
    }
}
