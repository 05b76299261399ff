/*
 * Coroutines that fade any IColorable: FadeTo eases only alpha and keeps the red, green and blue
 * read at the start, while ColorTo eases all four channels toward a target colour. Both read start
 * values once, advance elapsed time by Time.deltaTime capped at duration, pass elapsed/duration to
 * the chosen easer, and finish by writing the exact target. The two-argument overloads use Linear.
 */
using System.Collections;
using UnityEngine;

using BRIREVAN.Colors;

namespace BRIREVAN.Extensions
{
	public static class IColorableExtension
	{
		#region Transparency
		
		public static IEnumerator FadeTo (this IColorable colorable, float target, float duration)
		{
			return FadeTo(colorable, target, duration, AutoMotion.EaseType.Linear);
		}
		
		public static IEnumerator FadeTo (this IColorable colorable, float target, float duration, AutoMotion.EaseType easeType)
		{
			var elapsed = 0f;
			var r = colorable.Color.r;
			var g = colorable.Color.g;
			var b = colorable.Color.b;
			var start = colorable.Color.a;
			var range = target - start;
			
			Easer ease = AutoMotion.Ease.FromType(easeType);
			Color newColor;
			// A zero or negative duration skips the loop, so the target is applied at once without
			// waiting a frame.
			while (elapsed < duration) {
				elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
				newColor = new Color (r, g, b, start + (range * ease (elapsed / duration)));
				colorable.Color = newColor;
				yield return null;
			}
			
			//Use the real number to purge floating point error
			newColor = new Color (r, g, b, target);
			colorable.Color = newColor;
		}
		
		#endregion
		
		#region Colour Fading
		
		public static IEnumerator ColorTo (this IColorable colorable, Color target, float duration)
		{
			return ColorTo(colorable, target, duration, AutoMotion.EaseType.Linear);
		}

		public static IEnumerator ColorTo (this IColorable colorable, Color target, float duration, AutoMotion.EaseType easeType)
		{
			var elapsed = 0f;
			var startA = colorable.Color.a;
			var rangeA = target.a - startA;
			var startR = colorable.Color.r;
			var rangeR = target.r - startR;
			var startG = colorable.Color.g;
			var rangeG = target.g - startG;
			var startB = colorable.Color.b;
			var rangeB = target.b - startB;
			
			Easer ease = AutoMotion.Ease.FromType(easeType);
			Color newColor;
			while (elapsed < duration) {
				elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
				// One eased fraction drives every channel, so all four arrive together: black
				// (0,0,0,1) to white at an eased 0.25 gives (0.25,0.25,0.25,1).
				newColor = new Color (
					startR + (rangeR * ease(elapsed / duration)),
					startG + (rangeG * ease(elapsed / duration)),
					startB + (rangeB * ease(elapsed / duration)),
					startA + (rangeA * ease(elapsed / duration)));
				colorable.Color = newColor;
				yield return null;
			}
			
			newColor = new Color (target.r, target.g, target.b, target.a);
			colorable.Color = newColor;
		}
		
		#endregion
	}
}
