using System;

using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Boards;

namespace BRIREVAN.Events {
    /**
     * <summary>Sent to find a move on the board to show to the player.</summary>
     */
    public class BoardHintRequestEvent : CommandEvent {

        public BoardHintRequestEvent() { }

        #region Properties
        /// <summary>
        /// The board in which a move is sought.
        /// </summary>
        public IBoard Board { get; set; }

        public BoardAnimations Animations { get; set; }
        #endregion

        #region Object
        /// <summary>
        /// Prints the base fields only, so Board and Animations do not appear in logs.
        /// </summary>
        public override string ToString() {
            return string.Format("{0}"
                , base.ToString()
                );
        }
        #endregion
    }
}
