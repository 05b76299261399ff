using System;
using UnityEngine;
using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Players;
using BRIREVAN.Tokens;
using BRIREVAN.Boards;
using BRIREVAN.Campaigns;

namespace BRIREVAN.Events {
    /**
	 * <summary>Event sent when a player scores points.</summary>
	 *
	 * <p>This is a display event; it can be used to provide a visual clue on the board
	 * (such as a +100 overlay) as to the points the player has just scored.
	 */
    public class BoardScoreEvent : Event {
        /// <summary>
        /// Raised by BoardScore with Board, Campaign, Player and Score set; GameObject and label
        /// stay unset there.
        /// </summary>
        public BoardScoreEvent() { }

        #region Properties

        public IBoard Board { get; set; }

        public ICampaign Campaign { get; set; }

        /**
	     * <summary>The number of points scored.</summary>
	     */
        public int Score { get; set; }

        /**
	     * <summary>The Player who has scored.</summary>
	     */
        public IPlayer Player { get; set; }

        /**
	     * <summary>Any GameObject to make use of this event.</summary>
	     */
        public GameObject GameObject { get; set; }

        /**
	     * <summary>Optional label for this event.</summary>
	     */
        public string label { get; set; }
        #endregion

        #region Object
        /// <summary>
        /// Only Score and Player are printed; Board, Campaign and label are left out.
        /// </summary>
        public override string ToString() {
            return string.Format("{0}, Score {1}, Player {2}"
              , base.ToString()
              , Score
              , Player
              );
        }
        #endregion
    }

    /**
	 * <summary>Display event for a player's score, to present a visual clue to the player.</summary>
	 */
    public class BoardTargetScoreEvent : BoardScoreEvent {
        /// <summary>
        /// A subtype so listeners can tell target scores apart from scores for a match.
        /// </summary>
        public BoardTargetScoreEvent() { }
    }
}
