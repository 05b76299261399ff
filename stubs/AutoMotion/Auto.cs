// Stand-in for AutoMotion's Auto (AutoMotion plug-in, not served by any registry): move and scale coroutines over the stand-in's scaled time.
using System.Collections;
using UnityEngine;

namespace AutoMotion
{
    public static class Auto
    {
        /// <summary>Moves localPosition to target over duration (scaled time), then sets it exactly.</summary>
        public static IEnumerator MoveTo(Transform transform, Vector3 target, float duration, EaseType ease = EaseType.Linear)
        {
            var start = transform.localPosition;
            var easer = Ease.FromType(ease);
            var elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
                transform.localPosition = start + (target - start) * easer(elapsed / duration);
                yield return null;
                if (transform == null) yield break;
            }
            transform.localPosition = target;
        }

        /// <summary>Scales localScale to target over duration (scaled time), then sets it exactly.</summary>
        public static IEnumerator ScaleTo(Transform transform, Vector3 target, float duration, EaseType ease = EaseType.Linear)
        {
            var start = transform.localScale;
            var easer = Ease.FromType(ease);
            var elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
                transform.localScale = start + (target - start) * easer(elapsed / duration);
                yield return null;
                if (transform == null) yield break;
            }
            transform.localScale = target;
        }
    }
}
