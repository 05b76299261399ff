// Stand-in for AutoMotion's Auto (AutoMotion plug-in, not served by any registry): move and scale coroutines over the stand-in's scaled time.
using System;
using System.Collections;
using UnityEngine;

namespace AutoMotion
{
    public static class Auto
    {
        /// <summary>Moves localPosition to target over duration (scaled time), then sets it exactly.</summary>
        public static IEnumerator MoveTo(Transform transform, Vector3 target, float duration, EaseType ease = EaseType.Linear)
        {
            return To(transform, () => transform.localPosition, v => transform.localPosition = v, target, duration, ease);
        }

        /// <summary>Scales localScale to target over duration (scaled time), then sets it exactly.</summary>
        public static IEnumerator ScaleTo(Transform transform, Vector3 target, float duration, EaseType ease = EaseType.Linear)
        {
            return To(transform, () => transform.localScale, v => transform.localScale = v, target, duration, ease);
        }

        /// <summary>Takes the value from where it is when the coroutine starts; stops if the transform is destroyed.</summary>
        private static IEnumerator To(Transform transform, Func<Vector3> get, Action<Vector3> set, Vector3 target, float duration, EaseType ease = EaseType.Linear)
        {
            var start = get();
            var easer = Ease.FromType(ease);
            var elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
                set(start + (target - start) * easer(elapsed / duration));
                yield return null;
                if (transform == null) yield break;
            }
            set(target);
        }
    }
}
