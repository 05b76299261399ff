/*
 * Coroutines that ease a ScrollRect's normalizedPosition from its current value to a target over a
 * duration, taking an easer, an ease type resolved through AutoMotion.Ease.FromType, or neither
 * for Linear.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Extensions
{
	public static class ScrollRectExtension
	{
		public static IEnumerator MoveTo (
			this ScrollRect scrollRect,
			Vector2 target,
			float duration,
			Easer ease)
		{
			var elapsed = 0f;
			var start = scrollRect.normalizedPosition;
			var range = target - start;

			while (elapsed < duration) {
				// Elapsed is capped at duration so the last step lands on fraction 1. One eased
				// fraction moves both axes, so going from (0,1) to (0,0) at an eased 0.5 gives
				// (0,0.5).
				elapsed = Mathf.MoveTowards (elapsed, duration, Time.deltaTime);
				scrollRect.normalizedPosition = start + range * ease (elapsed / duration);
				yield return 0;
			}

			//Use the real number to purge floating point error
			scrollRect.normalizedPosition = target;
		}
		
		public static IEnumerator MoveTo (
			this ScrollRect scrollRect,
			Vector2 target,
			float duration)
		{
			return MoveTo (scrollRect, target, duration, AutoMotion.Ease.Linear);
		}

		public static IEnumerator MoveTo (
			this ScrollRect scrollRect,
			Vector2 target,
			float duration,
			AutoMotion.EaseType ease)
		{
			return MoveTo (scrollRect, target, duration, AutoMotion.Ease.FromType (ease));
		}
	}
}
