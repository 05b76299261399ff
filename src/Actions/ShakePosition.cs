/*
 * Shakes a named object for one second with DOTween. UI objects with a RectTransform get a scale
 * shake, and other objects get a position shake.
 */
using System;

using UnityEngine;

using DG.Tweening;

namespace BRIREVAN.Actions
{
    public class ShakePosition : Action
    {
        public ShakePosition()
        {
			Duration = 1.0f;
        }

		public override void ByName(string name)
        {
            Log.Debug(string.Format("ShakePosition.ByName(name: {0})", name));

			// Uses GameObject.Find directly, so the "component" option of FindGameObject does not
			// apply here.
			GameObject shakeItem = GameObject.Find(name);
            if (shakeItem != null)
            {
                RectTransform rectTransform = shakeItem.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    // Both shakes use strength 0.2, vibrato 6 and randomness 5, and fade out over
                    // the duration; the position shake does not snap.
                    shakeItem.transform.DOShakeScale(Duration, 0.2f, 6, 5.0f, true);
                }
                else
                {
                    shakeItem.transform.DOShakePosition(Duration, 0.2f, 6, 5.0f, false, true);
                }
            }
            else
            {
                Log.Warning(string.Format("ShakePosition.ByName(name: {0}) name not found. No shaking going on.", name));
            }
        }
    }
}
