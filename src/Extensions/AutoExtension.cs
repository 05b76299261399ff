/*
 * Coroutine helpers that move a value from its current state to a target over a duration: an
 * AudioSource's volume, the alpha of a Renderer's material, a CanvasGroup, an Image, a
 * SpriteRenderer, TMP or legacy Text, and a ScoreText's integer score. Each reads its start value
 * once. Every frame it advances elapsed time by Time.deltaTime, passes elapsed/duration to the
 * easer from AutoMotion.Ease.FromType, writes start plus range times the eased fraction, and
 * yields. After the loop the exact target is written. Nothing runs until the returned enumerator
 * is stepped, for example by StartCoroutine. WaitAtMost yields until a time runs out or a key is
 * pressed.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Colors;
using BRIREVAN.UI;

namespace BRIREVAN.Extensions
{
	public static class AutoExtension
	{
		#region AudioSource extensions
		
		// Fade the volume to a target using easing
		public static IEnumerator FadeTo (
			this AudioSource audioSource,
			float target,
			float duration,
			AutoMotion.EaseType easeType)
		{
			var elapsed = 0f;
			var volume = audioSource.volume;
			// The fade always starts from the current volume, whether it goes up or down.
			var start = volume;
			// range is signed, so fading from 0.8 to 0.2 gives -0.6 and the same formula lowers
			// the volume.
			var range = target - start;
			
			Easer ease = AutoMotion.Ease.FromType(easeType);
			while (elapsed < duration) {
				// MoveTowards caps elapsed at duration, so the last pass uses a fraction of
				// exactly 1: with duration 1, elapsed 0.95 and a 0.1 s frame, elapsed becomes 1.0,
				// not 1.05. A zero or negative duration skips the loop and sets the target without
				// yielding.
				elapsed = Mathf.MoveTowards (elapsed, duration, Time.deltaTime);
				// With start 0.2, target 1 and an eased fraction of 0.5, the volume becomes 0.2 +
				// 0.8 x 0.5 = 0.6.
				volume = start + (range * ease (elapsed / duration));
				audioSource.volume = volume;
				yield return null;
			}
			//Use the real number to purge floating point error
			audioSource.volume = target;
		}

		#endregion

		#region Transform extensions

		/// <summary>
		/// Fades only the alpha of the material on this transform's Renderer. The Renderer is
		/// looked up on the first step of the enumerator, not at the call, and the fade cannot
		/// proceed if the GameObject has none.
		/// </summary>
		public static IEnumerator FadeTo (this Transform transform, float target, float duration, AutoMotion.EaseType easeType)
		{
			var elapsed = 0f;
			var renderer = transform.GetComponent<Renderer>();

			var r = renderer.material.color.r;
			var g = renderer.material.color.g;
			var b = renderer.material.color.b;
			var start = renderer.material.color.a;
			var range = target - start;
			
			Easer ease = AutoMotion.Ease.FromType(easeType);
			Color newColor;
			while (elapsed < duration) {
				elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
				// The red, green and blue read at the start are reused every frame, so colour
				// changes made elsewhere during the fade are overwritten.
				newColor = new Color (r, g, b, start + (range * ease (elapsed / duration)));
				renderer.material.color = newColor;
				yield return null;
			}
			
			//Use the real number to purge floating point error
			newColor = new Color (r, g, b, target);
			renderer.material.color = newColor;
		}
		
		#endregion

		#region CanvasGroup extensions

		/// <summary>
		/// Linear-easing shortcut that returns the four-argument iterator unstarted.
		/// </summary>
		public static IEnumerator FadeTo (this CanvasGroup canvasGroup, float target, float duration)
		{
			return FadeTo (canvasGroup, target, duration, AutoMotion.EaseType.Linear);
		}

		public static IEnumerator FadeTo (this CanvasGroup canvasGroup, float target, float duration, AutoMotion.EaseType easeType)
		{
			var elapsed = 0f;
			var start = canvasGroup.alpha;
			var range = target - start;

			var ease = AutoMotion.Ease.FromType(easeType);
			while (elapsed < duration) {
				elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
				canvasGroup.alpha = start + (range * ease (elapsed / duration));
				yield return null;
			}

			//Use the real number to purge floating point error
			canvasGroup.alpha = target;
		}
		
		#endregion

		#region Transform extensions
		
		public static IEnumerator FadeTo (this Transform transform, float target, float duration)
		{
			return FadeTo(transform, target, duration, AutoMotion.EaseType.Linear);
		}

		#endregion

		#region Image extensions

		/// <summary>
		/// Same alpha-only pattern as the renderer fade, applied to the Image's color; the Image,
		/// SpriteRenderer, TMP_Text and Text versions differ only in the component they write.
		/// </summary>
		public static IEnumerator FadeTo (this Image sprite, float target, float duration, AutoMotion.EaseType easeType)
		{
			var elapsed = 0f;
			var r = sprite.color.r;
			var g = sprite.color.g;
			var b = sprite.color.b;
			var start = sprite.color.a;
			var range = target - start;
			
			Easer ease = AutoMotion.Ease.FromType(easeType);
			Color newColor;
			while (elapsed < duration) {
				elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
				newColor = new Color (r, g, b, start + (range * ease (elapsed / duration)));
				sprite.color = newColor;
				yield return null;
			}
			
			//Use the real number to purge floating point error
			newColor = new Color (r, g, b, target);
			sprite.color = newColor;
		}
		
		public static IEnumerator FadeTo (this Image sprite, float target, float duration)
		{
			return FadeTo(sprite, target, duration, AutoMotion.EaseType.Linear);
		}

		#endregion
		
		#region SpriteRenderer extensions

		public static IEnumerator FadeTo (this SpriteRenderer sprite, float target, float duration, AutoMotion.EaseType easeType)
		{
			var elapsed = 0f;
			var r = sprite.color.r;
			var g = sprite.color.g;
			var b = sprite.color.b;
			var start = sprite.color.a;
			var range = target - start;
			
			Easer ease = AutoMotion.Ease.FromType(easeType);
			Color newColor;
			while (elapsed < duration) {
				elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
				newColor = new Color (r, g, b, start + (range * ease (elapsed / duration)));
				sprite.color = newColor;
				yield return null;
			}
			
			//Use the real number to purge floating point error
			newColor = new Color (r, g, b, target);
			sprite.color = newColor;
		}
		
		public static IEnumerator FadeTo (this SpriteRenderer sprite, float target, float duration)
		{
			return FadeTo (sprite, target, duration, AutoMotion.EaseType.Linear);
		}

		#endregion

		#region Text extensions

		public static IEnumerator FadeTo (this TMP_Text text, float target, float duration, AutoMotion.EaseType easeType)
		{
			var elapsed = 0f;
			var r = text.color.r;
			var g = text.color.g;
			var b = text.color.b;
			var start = text.color.a;
			var range = target - start;
			
			Easer ease = AutoMotion.Ease.FromType(easeType);
			Color newColor;
			while (elapsed < duration) {
				elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
				newColor = new Color (r, g, b, start + (range * ease (elapsed / duration)));
				text.color = newColor;
				yield return null;
			}
			
			//Use the real number to purge floating point error
			newColor = new Color (r, g, b, target);
			text.color = newColor;
		}
		
		public static IEnumerator FadeTo (this TMP_Text text, float target, float duration)
		{
			return FadeTo (text, target, duration, AutoMotion.EaseType.Linear);
		}

		public static IEnumerator FadeTo (this Text text, float target, float duration, AutoMotion.EaseType easeType)
		{
			var elapsed = 0f;
			var r = text.color.r;
			var g = text.color.g;
			var b = text.color.b;
			var start = text.color.a;
			var range = target - start;
			
			Easer ease = AutoMotion.Ease.FromType(easeType);
			Color newColor;
			while (elapsed < duration) {
				elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
				newColor = new Color (r, g, b, start + (range * ease (elapsed / duration)));
				text.color = newColor;
				yield return null;
			}
			
			//Use the real number to purge floating point error
			newColor = new Color (r, g, b, target);
			text.color = newColor;
		}
		
		public static IEnumerator FadeTo (this Text text, float target, float duration)
		{
			return FadeTo (text, target, duration, AutoMotion.EaseType.Linear);
		}

		public static IEnumerator ScoreTo (this ScoreText scoreText, int target, float duration, AutoMotion.EaseType easeType)
		{
			var elapsed = 0f;
			var start = scoreText.Score;
			var range = target - start;

			var ease = AutoMotion.Ease.FromType(easeType);
			while (elapsed < duration) {
				elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
				// The cast truncates toward zero: from 100 to 0 with an eased fraction of 0.555,
				// range times fraction is -55.5, truncated to -55, so the score shows 45. Only the
				// final assignment guarantees the exact target.
				scoreText.Score = start + ((int)(range * ease(elapsed / duration)));
				yield return null;
			}

			//Use the real number to purge floating point error
			scoreText.Score = target;
		}

		#endregion
		
		// Wait for the full duration or until any key is down
		public static IEnumerator WaitAtMost(this float duration)
		{
			// duration is a copy, so the caller's value is unchanged; if Input.anyKeyDown is
			// already true on the first check, the coroutine ends without yielding.
			while(duration > 0 && !Input.anyKeyDown) {
				duration -= Time.deltaTime;
				yield return null;
			}
		}
	}
}
