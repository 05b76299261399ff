using BRIREVAN.Events;
using BRIREVAN.Players.Braletix;
using System.Linq;

namespace BRIREVAN.Analytics.Braletix {
	/// <summary>
	/// Sends information to the analytics provider.
	/// <para>Handlers inheriting from this, or just using custom implementations, have the ability to interface
	/// with the underlying analyics implementation and send anaylytics categories for GameState, ScreenId, Actions and so on.
	/// This allows you to customize how data is sent without changing the underlying
	/// implementation provider (i.e. Google Analytics), or provide another provider parallel to <c>GoogleUniversalAnalytics</c>.</para>
	/// </summary>
	public class GameEventsAnalytics: BRIREVAN.Analytics.GameEventsAnalytics {
		//===========================================
		// 	Functions
		//===========================================

		/// <summary>
		/// Overrides the base game stats to send custom information.
		/// </summary>
		/// <param name="category">AnalyticsCategory enumeration.</param>
		protected override void SendGameStats( AnalyticsCategory category ) {
			base.SendGameStats( category );
			// Assumes the last campaign player is a Braletix Player. Last throws on an empty list,
			// and the cast throws for any other player type.
			var player = (Player)Game.Campaign.Players.Last();
			// Sent after the base stats, in addition to the base PlayerScore hit.
			Analytics.SendEventHit( category, "BraletixScore", player.Score.ToString(), player.Score );
		}
	}
}
