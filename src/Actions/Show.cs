/*
 * Shows a named object. An inactive object is activated, and an active one has its CanvasGroup
 * faded to full opacity over Duration seconds.
 */
using System;

using UnityEngine;

using DG.Tweening;

namespace BRIREVAN.Actions
{
    public class Show : Action
    {
        public Show() {}
        public override void ByName(string name)
        {
            Log.Debug(string.Format("Show.ByName(name: {0})", name));

            GameObject item = FindGameObject(name);
            if (item != null)
            {
                // Because GameObject.Find skips inactive objects, this branch is reached through
                // the "component" child lookup. Activation leaves the CanvasGroup alpha unchanged.
                if (item.activeSelf == false)
                {
                    item.SetActive(true);
                }
                else
                {
                    CanvasGroup canvasGroup = item.GetComponent<CanvasGroup>();
                    if (canvasGroup != null)
                    {
                        canvasGroup.DOFade(1.0f, Duration);
                    }
                    else
                    {
                        Log.Warning(string.Format("Show.ByName(name: {0}) CanvasGroup not found. Cannot show.", name));
                    }
                }
            }
            else
            {
                Log.Warning(string.Format("Show.ByName(name: {0}) name not found. Cannot show.", name));
            }
        }
    }
}
