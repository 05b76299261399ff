using BRIREVAN.Events;
using BRIREVAN.Extensions;
using Logger = BRIREVAN.Logger;

namespace BRIREVAN.Analytics {
	/// <summary>
	/// Fires events based on the changes to the current GameState
	/// </summary>
	public class GameEventsAnalytics: AnalyticsHandler {
		//===========================================
		// 	Methods
		//===========================================
		
		/// <summary>
		/// Registers for events.
		/// </summary>
		public override void SubscribeEvents() {
			// app state
			Events.AddListener<GameStateEvent>( OnGameState );
		}

		/// <summary>
		/// Unregister for events.
		/// </summary>
		public override void UnsubscribeEvents() {
			Events.RemoveListener<GameStateEvent>( OnGameState );
		}

		/// <summary>
		/// Handles the game state changed event.
		/// </summary>
		/// <param name="e">EventInfo event args.</param>
		protected virtual void OnGameState( GameStateEvent e ) {
			Log.Verbose( $"GameEventsAnalytics.OnGameState({e})" );
			// Ready reports a screen change. NewLevel, LevelUp and GameOver send stats under the
			// matching category. Every other state sends nothing.
			switch ( e.State ) {
			case GameState.Ready:
				SendLevelChange();
				break;
			case GameState.NewLevel:
				SendGameStats( AnalyticsCategory.NewLevel );
				break;
			case GameState.LevelUp:
				SendGameStats( AnalyticsCategory.LevelUp );
				break;
			case GameState.GameOver:
				SendGameStats( AnalyticsCategory.GameOver );
				break;
			default:
				// do nothing
				break;
			}
		}

		/// <summary>
		/// Meant to be called once the Campaign/Level is updated during
		/// GameState.LevelUp or GameState.GameOver
		/// </summary>
		/// <param name="category">AnalyticsCategory enumeration.</param>
		protected virtual void SendGameStats( AnalyticsCategory category ) {
			// Each stat is its own hit, with the number as both label text and value.
			Analytics.SendEventHit( category, "PlayerScore", Game.Campaign.Player.Score.ToString(), Game.Campaign.Player.Score );
			Analytics.SendEventHit( category, "Level", Game.Campaign.Level.Number.ToString(), Game.Campaign.Level.Number );
			Analytics.SendEventHit( category, "Turn", Game.Campaign.Level.Turn.ToString(), Game.Campaign.Level.Turn );
		}

		/// <summary>
		/// Called when GameState.Ready is raised.
		/// </summary>
		protected virtual void SendLevelChange() {
			Log.Debug( $"GameEventsAnalytics.SendLevelChange() Game.Campaign.Level {Game.Campaign.Level}" );
			// levelId holds the last reported level, so repeated Ready states for the same level
			// send no screen hit.
			if ( levelId != Game.Campaign.Level.Id ) {
				// ControlFlags do not block screen hits, so playback is marked with a prefix
				// instead.
				if ( Analytics.ControlFlags.HasFlag( AnalyticsControlFlags.CommandPlayer ) ) {
					Analytics.SendAppScreenHit( $"Playback: {Game.Campaign.Level.Id} - {Game.Campaign.Level.Caption}" );
				}
				else {
					Analytics.SendAppScreenHit( $"{Game.Campaign.Level.Id}: {Game.Campaign.Level.Caption}" );
				}
			}
			// Updated on every Ready, whether or not a hit was sent.
			levelId = Game.Campaign.Level.Id;
		}

		protected string levelId = string.Empty;
	}
}
