using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BRIREVAN;
using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Campaigns;
using BRIREVAN.Boards;
using BRIREVAN.Players;
using BRIREVAN.Tokens;
using BRIREVAN.Extensions;

namespace BRIREVAN.Boards.Core {
    /**
	 * Models a game board as a collection of tiles and tokens; moves are resolved by repeatedly
	 * matching, clearing and refilling tokens.
	 */
    public class Board : Boards.Board {

        #region Constructors
        public Board() { }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Each handler added here has a matching removal in UnsubscribeEvents; keep both lists in
        /// step or swipes would be handled twice after a resubscribe.
        /// </summary>
        public override void SubscribeEvents() {
            Log.Debug("Core.Board.SubscribeEvents()");

            EasyTouch.On_SwipeStart += OnSwipeStart;
            EasyTouch.On_Swipe += OnSwipe;
            EasyTouch.On_SwipeEnd += OnSwipeEnd;
            EasyTouch.On_SimpleTap2Fingers += OnSimpleTap2Fingers;

            base.SubscribeEvents();
        }

        public override void UnsubscribeEvents() {
            Log.Debug("Core.UnsubscribeEvents()");

            EasyTouch.On_SwipeStart -= OnSwipeStart;
            EasyTouch.On_Swipe -= OnSwipe;
            EasyTouch.On_SwipeEnd -= OnSwipeEnd;
            EasyTouch.On_SimpleTap2Fingers -= OnSimpleTap2Fingers;

            base.UnsubscribeEvents();
        }
        #endregion

        #region Board Rules
        /// <summary>
        /// Runs as a coroutine: each pass raises a match event, animates, clears and refills, and
        /// repeats until a scan finds no match.
        /// </summary>
        protected override IEnumerator DoResolveMove() {
            Log.Debug("Core.Board.DoResolveMove()");

            // 1st match detection
            List<List<string>> matches;
            // With manual selection only the selected tiles are tested, so a match elsewhere on
            // the board is not picked up here.
            if (Rules.HasFlag(GameRules.ManualSelection)) {
                matches = Matches(tiles);   // player has selected a set of tiles, is it a match?
            }
            else {
                matches = Matches(Tokens);  // no selection, find all matches on the board
            }

            // repeat until no more matches are found
            while (matches.Count > 0) {
                Events.Raise(new BoardMatchEvent() { Board = this, Campaign = Campaign, Matches = matches });

                // highlight matching region
                if (Rules.HasFlag(GameRules.HighlightMatchingRegion)) {
                    HighlightRegion(matches);
                }

                yield return StartCoroutine(AnimateDisappear(matches));       	// let tokens disappear

                // The selection is cleared before Clear so no coordinate of a removed token stays
                // selected.
                CoordinateSelection.Clear();										// matched tokens have disappeared, so we can't select these no more
                Clear(matches);

                State = BoardState.Fill;

                if (Rules.HasFlag(GameRules.ManualFill)) {
                    // Under manual fill the loop waits for the board to reach Filling, except when
                    // a swipe is already set to advance the phase.
                    if (SwipeAction != SwipeAction.AdvancePhase) {
                        yield return StartCoroutine(WaitFor(BoardState.Filling));
                    }
                }
                else
                    State = BoardState.Filling;

                if (Rules.HasFlag(GameRules.ManualFill))
                    Fill(matches, true, SwipeDirection);        // true=new/old are matched, swipe direction
                else
                    Fill(matches, true);        // true=new/old are matched

                // Manual selection resolves one match per move, with no rescan for cascades.
                if (Rules.HasFlag(GameRules.ManualSelection))       // "manual" - must match current selection
                    break;
                else {

                    // match again after tokens are moved/filled
                    // wait for the tokens to settle down first
                    yield return StartCoroutine(WaitForTokens(true));
                    // The rescan happens only after WaitForTokens, so tokens still moving into
                    // place are matched at their final positions.
                    matches = Matches(Tokens);
                }
            }
        }
        #endregion

        #region Logic
        /**
		 * <summary>A move is valid if swapping the two tokens forms a match.</summary> 
		 */
        public override BoardMove ValidMove(Coordinate from, Coordinate to) {
            // Returning None here skips the match test for moves the base rules already refuse.
            BoardMove ret = base.ValidMove(from, to);  // deals with rows/cols
            if (ret == BoardMove.None)
                return ret;

            string a = from.Key;
            string b = to.Key;

            // add tokens as currently positioned on the board
            Dictionary<string, TokenSerializer> tokens = new Dictionary<string, TokenSerializer>();
            // A missing token is logged and left out of the copy, so the match test runs on the
            // remaining tokens.
            foreach (string key in Tokens.Keys) {
                if (Tokens[key] == null) {
                    Log.Error("Board.IsValidSwap() found missing token at {0}", key);
                }
                else {
                    tokens[key] = new TokenSerializer(Tokens[key]);
                }
            }

            // swap tokens at [a] and [b]
            tokens[a] = new TokenSerializer(Tokens[b]);
            // The swap is made on serialized copies, so the live board is never changed while
            // testing a move.
            tokens[b] = new TokenSerializer(Tokens[a]);

            // if there is a match, this is a valid move
            List<List<string>> matches = Matches(tokens);
            if (matches.Count > 0)
                return BoardMove.Swap;

            return BoardMove.None;
        }

        protected override void CreateInitialLayout() {
            Log.Debug("Core.Board.CreateInitialLayout()");

            base.CreateInitialLayout();
            // Repeats until the starting layout holds no match; fill passes false because these
            // matches were never scored.
            for (List<List<string>> matches = Matches(Tokens); matches.Count > 0; matches = Matches(Tokens)) {
                Clear(matches);
                Fill(matches, false);
            }
        }
        #endregion
    }
}
