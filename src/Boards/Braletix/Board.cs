using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Tokens;

namespace BRIREVAN.Boards.Braletix
{
    /// <summary>
    /// The Braletix board. A move drops one token onto an orthogonal neighbour (BoardMove.Add);
    /// the opponent, Braletix, never moves: it gains only through grabs, sacrifices and game over,
    /// which BoardScore pays out.
    ///
    /// Rules, and where they come from:
    /// - Where a move may go: the base PossibleMove (one tile in the match region, orthogonal
    ///   neighbours), which BoardHint.OnBoardInvalidMove explains (move region, match region,
    ///   diagonal).
    /// - What may go onto what (BoardHint.OnBoardInvalidMove): a particle onto a particle of equal
    ///   number or one summing to 15; a pie (proto 16-18) onto a pie; an omega (proto 19/20) onto
    ///   the omega of the other flavour; a particle or proto into a void. A void is never moved
    ///   (Braletix.Token.CanTouch is false for it, and the hint has no reason for it).
    /// - What a move makes (TokenAddEvent.TokenNew, scored by BoardScore.OnTokenAdd, tipped as
    ///   ParticleCreated, PieCreated, OmCreated, VoidCreated): two particles summing to 15 open a
    ///   void; two equal particles make their sum, which Token.BuildToken turns into a pie (16, 18)
    ///   or an omega (20) past 14; two pies make one pie (BoardScore: "combine 2 'Slice of' into
    ///   1 'Circle of' (from: 16, 16)"); a white and a black omega (OmPlus, OmMinus) open a void.
    /// - A token put into a void is sacrificed to it (SacrificesStat "Sacrifices to the void";
    ///   BoardScore takes void_score from the player); the sacrifice carries the move's
    ///   coordinates, which the tutorial checks. Into a hot void Braletix grabs it instead
    ///   (GrabsStat "Grabs by Braletix"; BoardScore moves its points to the last player).
    /// - Some moves whose tokens fit are invalid because of voids next to them
    ///   ("InvalidMoveAdjacentVoid").
    /// - Every tile of the match region a move touches is visited (highlighted); when all are,
    ///   the base ResolveMove counts the magic square and the level is over (Braletix levels need
    ///   one: BaseLevel.MagicSquaresPerLevel; HudPrompt "Level over. All tiles visited."; with two
    ///   tiles a move, EfficiencyAchievement's 8 turns is the shortest level). With no move left
    ///   the base GameOver runs (HudPrompt "No moves...").
    /// - The level bonus: BoardScore pays it on BoardState.LevelBonus and answers with
    ///   BoardScoreBonusDoneEvent, after destroying the tokens it paid for.
    ///
    /// Choices where the code is silent (the least that keeps the listeners' expectations true):
    /// - The void rule: a move is invalid when the tile it lands on touches a void other than
    ///   itself. It holds for every kind of move, as the hint gives the reason for all of them.
    /// - A void is hot at power 20, where Braletix.Token changes it to "TokensClawHot". A new void
    ///   has power 0; each sacrifice adds the sacrificed token's number to the void's power
    ///   (Braletix.Token clamps it at 22); a grab leaves the power as it is.
    /// - The particle made from two equal particles keeps the flavour of the token moved onto;
    ///   two equal particles whose sum is past 20, the last proto number, do not combine.
    /// - Two pies make the pie that was moved onto.
    /// - The tile the moved token left is refilled from its stack's spawn point (base Fill), which
    ///   may move the new token on toward the centre; so are the tiles of the tokens BoardScore
    ///   destroys after paying the level bonus.
    /// - A move's event is raised once the board holds its result.
    /// - Moves are one tile long, so AchievementStats' Jump (an add over more than one tile) does
    ///   not happen on this board.
    /// </summary>
    public class Board : BRIREVAN.Boards.Board
    {
        /// <summary>
        /// The power at which a void is hot: it grabs what is put into it.
        /// </summary>
        public const int HotPower = 20;

        /// <summary>
        /// The largest token number; a combination past it is not made.
        /// </summary>
        public const int MaxNumber = 20;

        /// <summary>
        /// Durations of the claw taking a sacrificed or grabbed token.
        /// </summary>
        public BoardAnimations clawAnimations = new BoardAnimations();

        /// <summary>
        /// What a valid move does with its two tokens.
        /// </summary>
        protected enum AddOutcome
        {
            None = 0,
            Combine,
            Sacrifice,
            Grab,
        }

        /// <summary>
        /// The move made by Add, resolved by DoResolveMove.
        /// </summary>
        private Coordinate pendingFrom;
        private Coordinate pendingTo;

        public Board() : base()
        {
        }

        /// <summary>
        /// A move is valid when the base geometry allows it, the moved token fits the target and
        /// the target tile touches no other void.
        /// </summary>
        public override BoardMove ValidMove(Coordinate from, Coordinate to)
        {
            if (base.ValidMove(from, to) == BoardMove.None)
            {
                return BoardMove.None;
            }

            Token fromToken;
            Token toToken;
            if (!Tokens.TryGetValue(from.Key, out fromToken) || !Tokens.TryGetValue(to.Key, out toToken))
            {
                return BoardMove.None;
            }

            TokenSerializer created;
            if (Outcome(fromToken, toToken, out created) == AddOutcome.None)
            {
                return BoardMove.None;
            }

            if (TouchesOtherVoid(to, from))
            {
                return BoardMove.None;
            }

            return BoardMove.Add;
        }

        /// <summary>
        /// Moves go one way (a token onto its target), so both directions of each possible pair
        /// are tried.
        /// </summary>
        protected override List<List<Coordinate>> GetMoves()
        {
            _moves.Clear();

            foreach (var possible in PossibleMoves.Values)
            {
                if (ValidMove(possible[0], possible[1]) != BoardMove.None)
                {
                    _moves.Add(new List<Coordinate> { possible[0], possible[1] });
                }

                if (ValidMove(possible[1], possible[0]) != BoardMove.None)
                {
                    _moves.Add(new List<Coordinate> { possible[1], possible[0] });
                }
            }

            return _moves;
        }

        public override bool HasMove()
        {
            return Moves.Count > 0;
        }

        /// <summary>
        /// Starts the move: it is announced (handled) for the recorder, like Swap, and the token
        /// slides onto its target. DoResolveMove applies it.
        /// </summary>
        public override void Add(Coordinate from, Coordinate to)
        {
            Log.Debug($"Braletix.Board.Add(from: {from}, to: {to})");

            State = BoardState.Moving;
            Events.Raise(new BoardMoveCommandEvent
                         {
                             Handled = true,
                             Board = this,
                             Player = Player,
                             From = from,
                             To = to,
                             Campaign = Campaign
                         });

            lastMove = MatchAxis(from, to);
            pendingFrom = from;
            pendingTo = to;

            Tokens[from.Key].Move(to.Position, animations.swapDuration, animations.swapEaseType);

            State = BoardState.Select;
        }

        /// <summary>
        /// Applies the move made by Add: the new token, the sacrifice or the grab, with its event;
        /// marks the touched match tiles visited and refills the tile the token left.
        /// </summary>
        protected override IEnumerator DoResolveMove()
        {
            Log.Debug($"Braletix.Board.DoResolveMove() from={pendingFrom}, to={pendingTo}");

            if (pendingFrom == null)
            {
                yield break;
            }

            Coordinate from = pendingFrom;
            Coordinate to = pendingTo;
            pendingFrom = null;
            pendingTo = null;

            Token fromToken = Tokens[from.Key];
            Token toToken = Tokens[to.Key];
            TokenSerializer created;
            AddOutcome outcome = Outcome(fromToken, toToken, out created);

            Tokens.Remove(from.Key);

            BRIREVAN.Events.Event moveEvent;
            float takeDuration;
            switch (outcome)
            {
                case AddOutcome.Combine:
                    Token newToken = CreateToken(created);
                    newToken.transform.localPosition = new Vector3(to.Position.x, to.Position.y, 0);
                    newToken.Location = new Vector3(to.Position.x, to.Position.y, 0);
                    Tokens[to.Key] = newToken;
                    ChangeTokenAlpha(newToken, to);

                    // Both combined tokens go back to the pool after the move is shown, so the
                    // pool cannot hand them out again while the event's listeners read them.
                    StartCoroutine(WaitAndDestroy(animations.swapDuration, toToken.gameObject));
                    takeDuration = animations.swapDuration;
                    moveEvent = new TokenAddEvent
                                {
                                    Board = this,
                                    Campaign = Campaign,
                                    Animations = animations,
                                    TokenFrom = fromToken,
                                    TokenTo = toToken,
                                    TokenNew = newToken,
                                    FromCoord = from,
                                    ToCoord = to
                                };
                    break;

                case AddOutcome.Sacrifice:
                    toToken.Power += fromToken.Number;

                    takeDuration = clawAnimations.clawSacrificeDuration;
                    moveEvent = new TokenSacrificeEvent
                                {
                                    Board = this,
                                    Campaign = Campaign,
                                    Token = fromToken,
                                    FromCoord = from,
                                    ToCoord = to
                                };
                    break;

                // AddOutcome.Grab: nothing changes the board between Add and here, so the move
                // is still the valid one Add was given.
                default:
                    takeDuration = clawAnimations.clawGrabDuration;
                    moveEvent = new TokenGrabEvent
                                {
                                    Board = this,
                                    Campaign = Campaign,
                                    Token = fromToken
                                };
                    break;
            }

            StartCoroutine(WaitAndDestroy(takeDuration, fromToken.gameObject));

            HighlightRegion(new List<string> { from.Key, to.Key }.Where(key => MatchRegion.Contains(key)).ToList());

            Fill(new List<List<string>> { new List<string> { from.Key } }, true);

            // Raised once the board holds the move's result.
            Events.Raise(moveEvent);

            yield return StartCoroutine(WaitForTokens(false));
        }

        /// <summary>
        /// BoardScore pays the level bonus on LevelBonus and answers with
        /// BoardScoreBonusDoneEvent (LevelBonusDone); the tokens it destroyed are refilled.
        /// </summary>
        protected override IEnumerator DoBonusScoring()
        {
            Log.Debug($"Braletix.Board.DoBonusScoring()");

            State = BoardState.LevelBonus;
            yield return StartCoroutine(WaitFor(BoardState.LevelBonusDone));

            // destroyed objects read as null from the next frame on
            yield return null;

            List<string> spent = Tokens.Where(entry => entry.Value == null).Select(entry => entry.Key).ToList();
            if (spent.Count > 0)
            {
                foreach (string key in spent)
                {
                    Tokens.Remove(key);
                }

                Fill(new List<List<string>> { spent }, true);
                yield return StartCoroutine(WaitForTokens(false));
            }
        }

        /// <summary>
        /// What moving fromToken onto toToken does; created is the token a combination makes.
        /// </summary>
        protected virtual AddOutcome Outcome(Token fromToken, Token toToken, out TokenSerializer created)
        {
            created = null;

            if (fromToken.Kind != TokenKind.Particle && fromToken.Kind != TokenKind.Proto)
            {
                return AddOutcome.None;
            }

            if (toToken.Kind == TokenKind.Void)
            {
                return toToken.Power >= HotPower ? AddOutcome.Grab : AddOutcome.Sacrifice;
            }

            if (fromToken.Kind == TokenKind.Particle)
            {
                if (toToken.Kind != TokenKind.Particle)
                {
                    return AddOutcome.None;
                }

                if (fromToken.Number + toToken.Number == 15)
                {
                    created = new TokenSerializer { Kind = TokenKind.Void };
                    return AddOutcome.Combine;
                }

                if (fromToken.Number == toToken.Number && fromToken.Number * 2 <= MaxNumber)
                {
                    created = new TokenSerializer
                              {
                                  Kind = TokenKind.Particle,
                                  Flavor = toToken.Flavor,
                                  Number = fromToken.Number * 2
                              };
                    return AddOutcome.Combine;
                }

                return AddOutcome.None;
            }

            // protos
            if (IsOmega(fromToken))
            {
                if (IsOmega(toToken) && fromToken.Flavor != toToken.Flavor)
                {
                    created = new TokenSerializer { Kind = TokenKind.Void };
                    return AddOutcome.Combine;
                }

                return AddOutcome.None;
            }

            if (toToken.Kind == TokenKind.Proto && !IsOmega(toToken))
            {
                created = new TokenSerializer(toToken);
                return AddOutcome.Combine;
            }

            return AddOutcome.None;
        }

        protected static bool IsOmega(Token token)
        {
            return token.Flavor == TokenFlavor.OmegaWhite || token.Flavor == TokenFlavor.OmegaBlack;
        }

        /// <summary>
        /// Does a tile next to at, other than at and except, hold a void?
        /// </summary>
        protected bool TouchesOtherVoid(Coordinate at, Coordinate except)
        {
            foreach (Compass direction in new List<Compass> { Compass.North, Compass.South, Compass.East, Compass.West })
            {
                Coordinate next = CoordinateAt(at, direction);
                Token token;
                if (next != except && Tokens.TryGetValue(next.Key, out token) && token.Kind == TokenKind.Void)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
