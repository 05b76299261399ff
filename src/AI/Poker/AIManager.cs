/*
 * Plays a poker-board turn for an AI player. Think turns every swap the board offers into a
 * PokerMove, ranks the moves by MoveWeight and hands the top one to Move. Move waits for the
 * board's tokens, for any held key to be released and for half a second, then raises a
 * BoardMoveCommandEvent with the move's From and To. Both coroutines pause while a ScreenManager
 * screen is open.
 */
using System.Collections;
using BRIREVAN.Boards;
using BRIREVAN.Boards.Poker;
using BRIREVAN.Events;
using BRIREVAN.Players;
using System.Linq;
using System.Collections.Generic;
using BRIREVAN.UI;

namespace BRIREVAN.AI.Poker
{
    public class AIManager : global::BRIREVAN.AI.AIManager
    {
        protected override IEnumerator Think(MoveStartEvent e, IPlayer player)
        {
            Log.Debug(string.Format("Poker.AIManager.Think({0}) started thinking", e));

            List<PokerMove> moves = new List<PokerMove>();

            PokerMove move = null;

            Boards.Poker.Board board = (Boards.Poker.Board)Game.Controller;

            if (player == null)
            {
                player = e.Campaign.Player;
            }

        thinking = true;

        // Runs a single pass, because thinking is cleared at the end. A Stop from the base class
        // ends the coroutine early through StopAllCoroutines.
        while (thinking)
        {
            // get all valid swaps
            List<List<Coordinate>> swaps = board.Moves;

            // create a move for every possibility
            if (swaps.Count > 0)
            {
                foreach (List<Coordinate> swap in swaps)
                {
                    // Each swap is a list of coordinates, and only its first and last entries
                    // become the move's From and To.
                    move = new PokerMove(board, player, swap.First(), swap.Last());

                    moves.Add(move);

                        if (!thinking)
                        {
                            break;
                        }

                        while (ScreenManager.IsOpen)
                        {
                            yield return null;
                        }

                        // Yields one frame per candidate, so building the moves is spread over
                        // several frames.
                        yield return null;
                    }

                }

                if (moves.Count > 0)
                    {
                    // Sorts highest weight first. OrderByDescending is stable, so among equal
                    // weights the swap listed first in board.Moves wins: weights 3, 7, 7 pick the
                    // first 7.
                    IOrderedEnumerable<PokerMove> orderedMoves = moves.OrderByDescending(m => m.MoveWeight);



                    foreach (PokerMove m in orderedMoves)
                    {
                        Log.Debug (string.Format ("Poker.AIManager.Think() {0}", m));
                    }

                    while (ScreenManager.IsOpen)
                    {
                        yield return null;
                    }

                    // take "best" move
                yield return StartCoroutine (Move (board, orderedMoves.First ()));
                }
                else
                {
                Log.Warning (string.Format ("Poker.AIManager.Think() no moves found"));
                }

                thinking = false;
            }

      Log.Debug (string.Format ("Poker.AIManager.Think() stopped thinking"));
        yield break;
    }

    protected virtual IEnumerator Move (Boards.Poker.Board board, PokerMove move)
    {
      Log.Debug (string.Format ("Poker.AIManager.Move(move: {0})" ,move));

      yield return StartCoroutine (board.WaitForTokens (true));

            while (UnityEngine.Input.anyKey)
            {
                yield return null;
            }

            yield return WaitFor.Seconds(0.5f);

      EventManager.Instance.Raise(new BoardMoveCommandEvent () { Handled = false, From = move.From, To = move.To});

      yield break;
    }
  }
}
