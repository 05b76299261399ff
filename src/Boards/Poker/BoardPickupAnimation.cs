/*
 * Extends the shared board pickup animation for the poker board: a picked-up token with no owner
 * is configured for the campaign's current player, and on release it is configured again with a
 * null player.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Boards.Poker {
    public class BoardPickupAnimation : BRIREVAN.Boards.BoardPickupAnimation {
        //--------------------------------
        // Protected
        //--------------------------------
        override protected void OnBoardPickup(BoardPickupEvent e) {
            Log.Debug($"Poker.BoardPickupAnimation.OnBoardPickup({e}");
            base.OnBoardPickup(e);
            if (string.IsNullOrEmpty(e.Token.Owner)) {
                Board board = (Board)e.Board;
                board.ConfigureTokenFor(e.Token, Game.Campaign.Player);
            }
        }

        override protected void OnBoardRelease(BoardReleaseEvent e) {
            // Only unowned tokens are reset here, before the base release runs; tokens with an
            // owner keep their configuration.
            if (string.IsNullOrEmpty(e.Token.Owner)) {
                Board board = (Board)e.Board;
                board.ConfigureTokenFor(e.Token, null);
            }
            base.OnBoardRelease(e);
        }
    }
}
