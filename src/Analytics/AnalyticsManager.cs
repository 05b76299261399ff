using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using UnityEngine;

namespace BRIREVAN.Analytics {
	/// <summary>
	/// Sends information to the analytics provider.
	/// <para>Handlers inheriting from this, or just using custom implementations, have the ability to interface
	/// with the underlying analyics implementation and send anaylytics categories for GameState, ScreenId, Actions and so on.
	/// This allows you to customize how data is sent without changing the underlying
	/// implementation provider (i.e. Google Analytics), or provide another provider parallel to <c>GoogleUniversalAnalytics</c>.</para>
	/// </summary>
	public class AnalyticsManager: EventHandler {
		//===========================================
		// 	Event Handlers
		//===========================================

		// instance
		//--------------------
		static private AnalyticsManager instance;

		//===========================================
		// 	Static Functions
		//===========================================

		// accessors
		//--------------------
		/// <see cref="Instance"/>
		static public AnalyticsManager Instance {
			get {
				// Looked up once and cached. While no AnalyticsManager exists in the scene it
				// stays null and warns on every access.
				if ( instance == null ) {
					Log.Debug( $"AnalyticsManager.Instance.get looking for object" );
					instance = (AnalyticsManager)FindObjectOfType( typeof( AnalyticsManager ) );

					if ( instance == null ) {
						Log.Warning( $"AnalyticsManager.Instance.get object not found, is it attached to the scene?" );
					}
				}

				return instance;
			}
		}

		//===========================================
		// 	Members
		//===========================================

		// state
		//--------------------
		/// <summary>
		/// Controls the flags to process. For example - don't send analytics if the Command Player is controlling the game.
		/// </summary>
		public AnalyticsControlFlags ControlFlags { get; set; }

		// analytics
		//--------------------
		private int analyticsSent;
		/// <summary>
		/// Returns the analytics sent, only available on platforms where data is sent remotely.
		/// Rough way of tracking how much data is sent.
		/// </summary>
		public int AnalyticsSent { get { return analyticsSent; } }

		/// <summary>
		/// Entries still in the provider's offline cache, refreshed on every request-send callback.
		/// </summary>
		private int analyticsCached;
		/// <summary>
		/// A measurement of the current data that is cached for a future remote send.
		/// </summary>
		public int AnalyticsCached { get { return analyticsCached; } }

		//===========================================
		// 	Functions
		//===========================================

		/// <summary>
		/// Unity's Start
		/// </summary>
		private void Start() {
			Log.Debug( $"AnalyticsManager.Start() this={this}" );
		}

		/// <summary>
		/// Registers for events.
		/// </summary>
		public override void SubscribeEvents() {
			// Every subscription here needs its match in UnsubscribeEvents, or the static
			// GoogleUniversalAnalytics event keeps a delegate to this destroyed component.
			GoogleUniversalAnalytics.OnRequestSend += OnGoogleAnalyticsRequestSend;

			// boards
			Events.AddListener<BoardAutoplayerPlayEvent>( OnBoardAutoplayerPlay );
			Events.AddListener<BoardAutoplayerStopEvent>( OnBoardAutoplayerStop );

			// commands
			Events.AddListener<CommandPlayerStateEvent>( OnCommandPlayerState );
		}

		/// <summary>
		/// Unregister for events.
		/// </summary>
		public override void UnsubscribeEvents() {
			GoogleUniversalAnalytics.OnRequestSend -= OnGoogleAnalyticsRequestSend;

			// boards
			Events.RemoveListener<BoardAutoplayerPlayEvent>( OnBoardAutoplayerPlay );
			Events.RemoveListener<BoardAutoplayerStopEvent>( OnBoardAutoplayerStop );

			// commands
			Events.RemoveListener<CommandPlayerStateEvent>( OnCommandPlayerState );
		}

		/// <summary>
		/// Handles the CommandPlayerStateEvent.
		/// </summary>
		/// <param name="e">EventInfo event args.</param>
		private void OnCommandPlayerState( CommandPlayerStateEvent e ) {
			// Only events marked Handled change the flags. Disabled and Unloaded clear the
			// CommandPlayer bit, and any other state sets it.
			if ( e.Handled ) {
				Log.Verbose( $"AnalyticsManager.OnCommandPlayerState(e: {e})", gameObject );
				switch ( e.State ) {
				case CommandPlayerState.Disabled:
				case CommandPlayerState.Unloaded:
					ControlFlags &= ~AnalyticsControlFlags.CommandPlayer;
					break;
				default:
					ControlFlags |= AnalyticsControlFlags.CommandPlayer;
					break;
				}
			}
		}

		/// <summary>
		/// Handles the BoardAutoplayerPlayEvent for the Autoplayer.
		/// </summary>
		/// <param name="e">EventInfo event args.</param>
		protected virtual void OnBoardAutoplayerPlay( BoardAutoplayerPlayEvent e ) {
			Log.Debug( $"AnalyticsManager.OnBoardAutoplayerPlay({e})" );
			// The autoplayer shares the CommandPlayer bit with the command player, so whichever of
			// these events arrives last decides whether event hits are blocked.
			ControlFlags |= AnalyticsControlFlags.CommandPlayer;
		}

		/// <summary>
		/// Handles the BoardAutoplayerStopEvent for the autoplayer.
		/// </summary>
		/// <param name="e">EventInfo event args.</param>
		protected virtual void OnBoardAutoplayerStop( BoardAutoplayerStopEvent e ) {
			Log.Debug( $"AnalyticsManager.OnBoardAutoplayerStop({e})" );
			ControlFlags &= ~AnalyticsControlFlags.CommandPlayer;
		}



		/// <summary>
		/// Send a hit for events that have a value that should be tracked.
		/// <para><example>For example, submitting the player's score.</example></para>
		/// </summary>
		/// <param name="category">Category enumeration.</param>
		/// <param name="action">Action string.</param>
		/// <param name="label">Label string.</param>
		/// <param name="value">Value number.</param>
		public void SendEventHit( AnalyticsCategory category, string action, string label, int value ) {
			if ( CanSendEventHit( category, action ) ) {
				Log.Debug( $"AnalyticsManager.SendEventHit({category}, {action}, {label}, {value})" );
				// The category is sent as its enum name, e.g. AnalyticsCategory.LevelUp becomes
				// "LevelUp".
				global::Analytics.gua.sendEventHit( category.ToString(), action, label, value );
			}
		}
		
		/// <summary>
		/// Send a hit for events that have no value.  The value defaults to -1.
		/// </summary>
		/// <param name="category">Category enumeration.</param>
		/// <param name="action">Action string.</param>
		/// <param name="label">Label string.</param>
		public void SendEventHit( AnalyticsCategory category, string action, string label ) {
			if ( CanSendEventHit( category, action ) ) {
				Log.Debug( $"AnalyticsManager.SendEventHit({category}, {action}, {label})" );
				// -1 marks a hit that carries no value.
				global::Analytics.gua.sendEventHit( category.ToString(), action, label, -1 );
			}
		}

		/// <summary>
		/// Sends a hit for the given screen.
		/// </summary>
		/// <param name="screenName">Name of the screen to send the hit for.</param>
		public void SendAppScreenHit( string screenName ) {
			Log.Debug( $"AnalyticsManager.SendAppScreenHit(screenName: {screenName})" );
			// Screen hits bypass CanSendEventHit, so ControlFlags never block them.
			// SendLevelChange marks playback itself instead.
			global::Analytics.gua.sendAppScreenHit( screenName );
		}


		/// <summary>
		/// Applies the control flags to determine if analytics will be sent or not
		/// </summary>
		/// <param name="category">The AnalyticsCategory to send.</param>
		/// <param name="action">The action to send with the analytics.</param>
		/// <returns><c>true</c> if analytics are NOT currently blockd, <c>false</c> otherwise.</returns>
		public bool CanSendEventHit( AnalyticsCategory category, string action ) {
			// Only the CommandPlayer bit blocks hits. Category and action are not consulted.
			if ( ControlFlags.HasFlag( AnalyticsControlFlags.CommandPlayer ) ) {
				return false;
			}

			// not enough data for filtering, defaulting to no filters
			return true;
		}

		/// <summary>
		/// Handles the request send event from Google Analytics.
		/// </summary>
		/// <param name="request">The url sent to the analytics tracker.</param>
		/// <param name="requestType">The type of request, can be a <c>GoogleAnalyticsRequestType.GaHit</c>,
		/// <c>GoogleAnalyticsRequestTuye.Cached</c>, or <c>GaMaxhitsSent</c>,
		/// which is an event fired when the maximum number of cached hits have been sent.</param>
		private void OnGoogleAnalyticsRequestSend( string request, GoogleUniversalAnalytics.GoogleAnalyticsRequestType requestType ) {
			Log.Debug( $"AnalyticsManager.OnGoogleAnalyticsRequestSend({request}, {requestType})" );
			// Hit counts one remote send and refreshes the cache size. Cached and MaxHitsSent only
			// refresh the cache size. Any other request type leaves both counters unchanged.
			switch ( requestType ) {
			case GoogleUniversalAnalytics.GoogleAnalyticsRequestType.Hit:
				analyticsSent++;
				analyticsCached = global::Analytics.gua.remainingEntriesInOfflineCache;
				break;
			case GoogleUniversalAnalytics.GoogleAnalyticsRequestType.Cached:
			case GoogleUniversalAnalytics.GoogleAnalyticsRequestType.MaxHitsSent:
				analyticsCached = global::Analytics.gua.remainingEntriesInOfflineCache;
				break;
			}
		}



		/// <summary>
		/// Unity's OnDestroy, clears the instance.
		/// </summary>
		protected virtual void OnDestroy() {
			// The next Instance access searches the scene again rather than returning this
			// destroyed object.
			instance = null;
		}
	}
}
