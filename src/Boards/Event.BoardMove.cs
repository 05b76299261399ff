using System;
using Newtonsoft.Json;
using UnityEngine;
using BRIREVAN;
using BRIREVAN.Commands;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Players;
using BRIREVAN.Tokens;

namespace BRIREVAN.Boards {
    /**
	 * <summary>Event sent when a board move should be executed.</summary>
	 */
    public class BoardMoveCommandEvent : AnimatedCommandEvent {

        /// <summary>
        /// Player, Board and Campaign are JsonIgnore, so a serialized move keeps only From, To,
        /// Turn, Commentary and animations.
        /// </summary>
        public BoardMoveCommandEvent() { }
        #region Properties

        /**
         * <summary>The Player who is making the move.</summary>
         */
        [JsonIgnore]
        public IPlayer Player { get; set; }

        /**
         * <summary>The Board on which the move will be made.</summary>
         */
        [JsonIgnore]
        public IBoard Board { get; set; }

        /**
         * <summary>The Turn on which the move will be made.</summary>
         */
        public int Turn {
            // Turn is read from the campaign level each time it is asked for, and gives 0 when no
            // campaign is set.
            get {
                if (Campaign != null)
                    return Campaign.Level.Turn;

                return 0;
            }
        }

        /**
	     * <summary>The Coordinate from which the move will be made.</summary>
	     */
        public Coordinate From { get; set; }

        /**
	     * <summary>The Coordinate to which the move will be made.</summary>
	     */
        public Coordinate To { get; set; }

        /**
	     * <summary>The Commentary that will accompany the move.</summary>
	     */
        public string Commentary { get; set; }

        /**
	     * <summary>Overrides Board animations for this event</summary>
	     */
        public BoardAnimations BoardAnimations { get; set; }

        /// <summary>
        /// Not serialized; after deserialization Campaign is null and Turn reads 0 until it is set
        /// again.
        /// </summary>
        [JsonIgnore]
        public ICampaign Campaign { get; set; }
        #endregion

        #region Object
        /// <summary>
        /// Board, Turn and BoardAnimations are left out of the log text.
        /// </summary>
        public override string ToString() {
            return string.Format("{0}, Player {1}, From {2}, To {3}, Commentary {4}"
              , base.ToString()
              , Player
              , From
              , To
              , Commentary
            );
        }
        #endregion
    }
}
