/*
 * Runs the Zen variant of the match board. It turns the base board's moveable, selectable, reset
 * and pickup hooks into log-only overrides. A move is resolved by removing matched groups and
 * refilling, repeating while new matches appear. A swap is checked by applying it to cached token
 * copies and looking for matches. When GameOver runs, it reloads the current level number with a
 * new random seed. Results leave through events raised on the shared event manager, and the
 * tokenSerializers cache lives across ValidMove calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRIREVAN.Checkpoint;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Levels;
using BRIREVAN.Localization;
using BRIREVAN.Players;
using BRIREVAN.Tokens;

namespace BRIREVAN.Boards.Zen 
{
    public class Board : BRIREVAN.Boards.Board
    {
        /// <summary>
        /// Copies of tokens keyed by coordinate key. ValidMove refreshes and reuses them on each
        /// call, so a swap can be tested without touching the real tokens.
        /// </summary>
        private Dictionary<string,TokenSerializer> tokenSerializers = new Dictionary<string, TokenSerializer>();

        public Board () : base() 
        { 
            
        }

        /// <summary>
        /// Logs only, so whatever the base implementation does here is replaced with nothing; the
        /// three overrides below do the same.
        /// </summary>
        protected override void TokensSetMoveable()
        {
            Log.Debug($"Zen.Board.TokensSetMoveable()");
        }

        protected override void TokensSetSelectable(Token token) 
        {
            Log.Debug($"Board.TokensSetSelectable()");
        }

        protected override void TokensReset() 
        {
            Log.Debug($"Zen.Board.TokensReset() State={State}");
        }

        protected override void OnBoardPickup(BoardPickupEvent e)
        {
            Log.Debug($"Board.OnBoardPickup({e}");
        }

        public override IEnumerator GameOver()
        {
            Log.Debug($"Zen.Board.GameOver() Campaign={Campaign}");

            // Every pause below is half the swap animation duration; a 0.5 s swap gives 0.25 s
            // pauses.
            float pauseDuration = animations.swapDuration / 2;

            // Tokens settle first, then highlights are cleared and the board fades, so the overlay
            // message appears over a still, dimmed board.
            yield return StartCoroutine(WaitForTokens(false));
            yield return StartCoroutine(AnimateHighlightClear());
            yield return StartCoroutine(FadeTo());
            yield return BRIREVAN.WaitFor.Seconds(pauseDuration);
            
            string message = LocalizedTextIO.Text(LocalizationKey.GameOver, "No moves. The path\nof stones has changed.").Text;
            Events.Raise(new BoardOverlayMessageEvent() { Board = this, Message = message});
			yield return BRIREVAN.WaitFor.Seconds(pauseDuration);

			// The game-over event goes out before the state changes; BoardScore handles it by
			// zeroing the player's score and match counts.
			Events.Raise(new BoardGameOverEvent() { Board = this, Campaign = Campaign });
            State = BoardState.LevelingUp;

            yield return BRIREVAN.WaitFor.Seconds(pauseDuration);
            // A seed is picked at random from the level's seed list, and the same level number is
            // reloaded rather than the next one, so play continues on a different layout of the
            // same level.
            Level.Seed = Level.Seeds.Random().Seed;
			yield return StartCoroutine(GotoLevelIndex(Game.Campaign.Level.Number));

			yield return BRIREVAN.WaitFor.Seconds(pauseDuration);
   	        // Campaign handles this by raising MoveEnd and then MoveStart, which hands the turn on
   	        // before the checkpoint save request below.
   	        Events.Raise(new MoveResolvedEvent() { Board = this });

			yield return BRIREVAN.WaitFor.Seconds(pauseDuration);
   	        Events.Raise(new CheckpointSaveEvent() {Handled = false});
            
        }

        public override void AdvancePhase()
        {
            Log.Debug($"Zen.Board.AdvancePhase() Phase={Phase}, State={State}");

            // Only LevelUp does any work: None is ignored and every other phase is logged as an
            // error.
            switch (Phase)
            {
                case BoardPhase.None:
                    break;

                case BoardPhase.LevelUp:
                {
                    State = BoardState.LevelingUp;
                    Level.Seed = Level.Seeds.Random().Seed;
                    // Unlike GameOver, this goes to the next level number, and the coroutine is
                    // started without being awaited, so AdvancePhase returns at once.
                    StartCoroutine(GotoLevelIndex(Game.Campaign.Level.Number + 1));                    
                    break;
                }

                default:
                    Log.Error($"Board.AdvancePhase() unhandled BoardPhase");
                    break;
            }
        }

        protected override IEnumerator DoResolveMove()
        {
            Log.Debug($"Zen.Board.DoResolveMove()");	

            List<List<string>> matches;

            // With ManualSelection the first pass matches against tiles instead of Tokens; later
            // passes never run in that mode.
            if (Rules.HasFlag(GameRules.ManualSelection)) 
            {
                matches = Matches(tiles);
            } 
            else
            {
                matches = Matches(Tokens);
            }

            // Each pass raises a match event, which BoardScore scores. It then animates and
            // removes the groups, refills, and checks again, so cascades chain until no match
            // remains.
            while (matches.Count > 0)
            {
                Events.Raise(new BoardMatchEvent() { Board = this, Campaign = Campaign, Matches = matches });
    
                if (Rules.HasFlag(GameRules.HighlightMatchingRegion))
                {
                    HighlightRegion(matches);				
                }

                yield return StartCoroutine(AnimateDisappear(matches));
 
                // The selection is cleared before the matched coordinates are emptied, so no
                // selected coordinate refers to a removed token.
                CoordinateSelection.Clear();				
				Clear(matches);
				State = BoardState.Fill;

                // With ManualFill the loop blocks until something else sets the state to Filling,
                // except when the swipe action is AdvancePhase; without ManualFill, Filling is set
                // directly.
                if (Rules.HasFlag(GameRules.ManualFill))
                {
                    if (SwipeAction != SwipeAction.AdvancePhase)
                    {    
                        yield return StartCoroutine(WaitFor(BoardState.Filling));
                    }
                }
                else
                {  
					State = BoardState.Filling;
                }

                if (Rules.HasFlag(GameRules.ManualFill))
                {
                    // Under ManualFill the refill follows the player's swipe direction.
                    Fill(matches, true, SwipeDirection);
                } 
                else
                {
                    Fill(matches, true);
                }
                
                // ManualSelection resolves a single pass only, with no cascade.
                if (Rules.HasFlag(GameRules.ManualSelection)) 
                {
                    break;
                }

                // Tokens must finish falling before the board is matched again, or moving tokens
                // would be matched in mid-flight.
                yield return StartCoroutine(WaitForTokens(true));				
                matches = Matches(Tokens);
            } 		

            yield return StartCoroutine(WaitForTokens(false));
        }

        public override BoardMove ValidMove(Coordinate from, Coordinate to)
        {
            // A move the base board rejects is returned as None without any simulation.
            BoardMove result = base.ValidMove(from, to);

            if (result == BoardMove.None) 
            {
                return result;
            }

            string src = from.Key;
            string dst = to.Key;

            // The cache is brought up to date with the real tokens: unseen keys get a new copy,
            // and known keys are reinitialized. A null token is logged and skipped, so its key
            // keeps whatever copy it had before.
            foreach (string key in Tokens.Keys) {

                if (Tokens[key] == null) {
                    Log.Error($"Board.IsValidSwap() found missing token at {key}");
                    continue;
                }

                if (!tokenSerializers.ContainsKey(key)) 
                {
                    tokenSerializers[key] = new TokenSerializer(Tokens[key]);
                    continue;
                }

                tokenSerializers[key].Initialize(Tokens[key]);
            }

            // The two entries are overwritten with copies of each other's token, so Matches sees
            // the board as if swapped. The next call's refresh loop reinitializes both keys from
            // the real tokens, which undoes the swap.
            tokenSerializers[src] = new TokenSerializer(Tokens[dst]);
            tokenSerializers[dst] = new TokenSerializer(Tokens[src]);

            List<List<string>> dstMatches = Matches(tokenSerializers);

            // Any match found anywhere on the simulated board makes the move a Swap.
            if (dstMatches.Count > 0) 
            {
                return BoardMove.Swap;
            }

            return BoardMove.None;
        }
    
        protected override void CreateInitialLayout()
        {
            Log.Debug($"Zen.Board.CreateInitialLayout()");

            base.CreateInitialLayout();
            
            // Matches present in the starting layout are cleared and refilled without animation
            // until none remain.
            List<List<string>> intialMatches = Matches(Tokens);
                        
            while (intialMatches.Count > 0)
            {
                Clear(intialMatches);
                Fill(intialMatches, false);
                intialMatches = Matches(Tokens);
            } 

            // If the layout offers no move, the seed is set to empty and the whole layout is
            // rebuilt by recursion. This repeats until Moves holds at least one entry.
            if (Moves.Count < 1) 
            {                
				Level.Seed = string.Empty;
                CreateInitialLayout();
                return;
            }
        }

        protected override void HandleInput() 
        {
            // Work is done only while the left button is pressed or held, and the raycast happens
            // only on the frame of the press.
            bool leftMouseDown = UnityEngine.Input.GetMouseButtonDown(0);
            bool dragging = false;

            if (!leftMouseDown) 
            {
                dragging = UnityEngine.Input.GetMouseButton(0);
            }

            if (!leftMouseDown && !dragging) 
            {   
                return;
            }

            int layerMask = 0;
            Token token = null;

            if (leftMouseDown) 
            {
                Log.Verbose($"Zen.Board.HandleInput() leftMousePressed");

                // Masking with 0x1f keeps the shift within 0–31, so if NameToLayer returns -1 for
                // a missing layer the mask becomes bit 31.
                layerMask = layerMask | 1 << (UnityEngine.LayerMask.NameToLayer("Tokens") & 0x1f);
                UnityEngine.Ray ray = UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
                UnityEngine.RaycastHit hit;

                if (UnityEngine.Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask)) 
                {
                    token = hit.collider.GetComponent<Token>();
                    Log.Debug($"Zen.Board.HandleInput() token={token}");

                    // Void tokens, and tokens that are neither Ready nor Moving, ignore the press;
                    // otherwise a touch-down is raised with dragging enabled.
                    if (token != null && token.Kind != TokenKind.Void)
                    {
                        if (token.State == TokenState.Ready || token.State == TokenState.Moving) 
                        {
                            Events.Raise(new TokenTouchDownEvent() { Token =  token, PointerLocation = UnityEngine.Input.mousePosition, Drag = true });
                        }
                    }       

                    // Any hit ends input handling for this frame, whether or not a token accepted
                    // the touch.
                    return;
                }
            }
        }
    }  
}
