using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Products;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Animations {
	/// <summary>
	/// Handles animating the BRIREVAN Logo including the fade in and hold.
	/// </summary>
	public class BRIREVANLogo: AnimationHandler {
		//===========================================
		//	Members
		//===========================================
		// global
		//--------------------
		public bool useThemeColors;

		// logo
		//--------------------
		public Image logoFG;

		[Range( 0, 1 )]
		public float logoFGAlpha = 1;

		public Image logoBG;

		[Range( 0, 1 )]
		public float logoBGAlpha = 1;

		public float fadeInDuration = 2;

		public AutoMotion.EaseType easeType = AutoMotion.EaseType.InQuad;

		//===========================================
		//	Functions
		//===========================================

		// startup
		//--------------------
		/// <summary>
		/// Unity's OnEnable, calls Play() to animate the logo.
		/// </summary>
		protected override void OnEnable() {
			Log.Debug( $"BRIREVANLogo.OnEnable()" );
			base.OnEnable();
			// Playing from OnEnable restarts the fade every time the object is re-enabled.
			Play();
		}

		// events
		//--------------------

		/// <summary>
		/// Registers for events.
		/// </summary>
		public override void SubscribeEvents() {
			Log.Debug( $"BRIREVANLogo.SubscribeEvents()" );
		}

		/// <summary>
		/// Unregister for events.
		/// </summary>
		public override void UnsubscribeEvents() {
			Log.Debug( $"BRIREVANLogo.UnsubscribeEvents()" );
		}

		/// <see cref="IAnimation.Play"/>
		public override void Play() {
			base.Play();
			// base.Play runs first, so a restart stops the previous AnimateStart before the new
			// one begins.
			StartCoroutine( AnimateStart() );
		}


		/// <summary>
		/// Main animation for the logo, runs parallel fade ins for foreground/background.
		/// </summary>
		private IEnumerator AnimateStart() {
			Log.Debug( $"BRIREVANLogo.AnimateStart() this={this}" );
			if ( logoFG != null && logoBG != null ) {
				// because this is themed, we need to make sure that we're referencing the current theme, then
				// override the target alphas defined in the inspector
				// NOTE this assumes that the inspector colors will alway have max alpha

				if ( useThemeColors ) {
					// Theme colours replace the inspector colours, and their alphas become the
					// fade targets. This must happen before the alpha is zeroed below.
					logoFG.color = Product.Instance.Theme.colors.colorBRIREVANLogoFG;
					logoBG.color = Product.Instance.Theme.colors.colorBRIREVANLogoBG;
					logoFGAlpha = logoFG.color.a;
					logoBGAlpha = logoBG.color.a;
				}

				// Start fully transparent so both fades run from zero up to their target alpha.
				logoFG.color = new Color( logoFG.color.r, logoFG.color.g, logoFG.color.b, 0 );
				logoBG.color = new Color( logoBG.color.r, logoBG.color.g, logoBG.color.b, 0 );

				// can always tweak these, but thought it looked better as is
				StartCoroutine( logoFG.FadeTo( logoFGAlpha, fadeInDuration * 1.5f, easeType ) ); // use a fadeInDuration as a multiple here
				// Only the longer background fade is awaited. With fadeInDuration 2 the foreground
				// takes 3 seconds and the background 4, so both are done when this returns.
				yield return StartCoroutine( logoBG.FadeTo( logoBGAlpha, fadeInDuration * 2, easeType ) );

				// Sets the final alphas exactly, whatever value the eased fade ended on.
				logoFG.color = new Color( logoFG.color.r, logoFG.color.g, logoFG.color.b, logoFGAlpha );
				logoBG.color = new Color( logoBG.color.r, logoBG.color.g, logoBG.color.b, logoBGAlpha );
			}
			else {
				Log.Error( $"SplashScene.AnimateStart() missing a logo reference" );
			}

			// Cleared on both paths, including the missing-reference error.
			isRunning = false;
		}
	} // class
} // namespace
