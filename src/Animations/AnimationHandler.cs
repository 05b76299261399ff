using BRIREVAN.Events;
using UnityEngine;

namespace BRIREVAN.Animations {
	/// <summary>
	/// Base class for animation handlers.
	/// </summary>
	public abstract class AnimationHandler: EventHandler, IAnimation, IStoppable {
		//===========================================
		//	Methods
		//===========================================

		// public api
		//--------------------
		/// <see cref="IsRunning"/>
		public bool IsRunning { get { return GetIsRunning(); } }

		/// <see cref="IAnimation.Play"/>
		public virtual void Play() {
			Log.Debug( $"AnimationHandler.Play() ID={GetInstanceID()}" );

			// A restart first stops the running animation. With the default force, that also stops
			// every coroutine on this component.
			if ( isRunning ) {
				Log.Debug( $"AnimationHandler.Play() already running, force stopping" );
				Stop();
			}

			isRunning = true;
		}

		/// <see cref="IStoppable.Stop(bool)"/>
		public virtual void Stop( bool force = true ) {
			Log.Debug( $"AnimationHandler.Stop() ID={GetInstanceID()}" );
			if ( force ) {
				// Without force, running coroutines keep going and only the flag is cleared.
				StopAllCoroutines();
			}
			isRunning = false;
		}

		//===========================================
		//	Members
		//===========================================

		// animation
		//--------------------
		protected bool isRunning;

		//===========================================
		//	Functions
		//===========================================
		
		/// <summary>
		/// Returns whether the animation is currently running.
		/// </summary>
		/// <returns><c>true</c> if the animation is running, <c>false</c> otherwise.</returns>
		protected virtual bool GetIsRunning() {
			// IsRunning reads through this, so subclasses can override it to report running state
			// from another source.
			return isRunning;
		}
	}
}
