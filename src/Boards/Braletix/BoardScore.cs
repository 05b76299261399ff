/*
 * Keeps the players' scores for the Braletix board in step with board events. Handlers registered
 * in SubscribeEvents award points when tokens are added, and move points from the first campaign
 * player to the last on grabs, sacrifices and game over. They also recompute a projected total
 * whenever the game is ready or the board is resolved. On a level bonus the same total is written
 * to the player, and the scoring tokens in the move region are flared one after another and
 * destroyed. Each change is announced through BoardScoreEvent, and the bonus path ends with
 * BoardScoreBonusDoneEvent whether or not any token scored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AutoMotion;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Players;
using BRIREVAN.Products;
using BRIREVAN.Tokens;
using BRIREVAN.Tokens.Containers;
using UnityEngine;

namespace BRIREVAN.Boards.Braletix
{
    public class BoardScore : BRIREVAN.Events.EventHandler
    {
        /// <summary>
        ///  "Pie" score, used for subdividing a "Circle of" into 2 subdivisions (from: 17, 18),
        ///    or combine 2 token "Slice of" into 1 "Circle of" (from: 16, 16)
        /// </summary>
        public int pie_score = 1500; 
        /// <summary>
        ///  "Om" score, used for combining 4 proto-Tetractys (1,2,3,4) into a void Tetractys (19)
        ///    or subiviing a void Tetractys (19) into 4 proto-Tetractys (1,2,3,4)
        /// </summary>
        public int om_score = 15000; 
        /// <summary>
        ///  "Void" score, used for any token placed into a void, or a void being opened or closed
        /// </summary>
        public int void_score = 150000;
        /// <summary>
        /// Amount to scale tokens up/down for "flare" effect, as a Percentage (E.G. 1.25f = 125%)
        /// </summary>
        public float flareScaleAmount = 1.25f;
        /// <summary>
        /// The time taken for each transition in flar effect
        /// </summary>
        public float flareDuration = 0.15f;
        /// <summary>
        /// The delay in between transition in flar effect (E.G. the Up to Down change after Up time)
        /// </summary>
        public float flareDelay = 0.1f;
        /// <summary>
        /// Ease Type for the transitions in flar effect (E.G. linear, quartic/quadric, exponential)
        /// </summary>
        public EaseType flareEaseType = EaseType.EaseInOutQuad;

        public string TokenAsset
        {
            // Builds the key from the product code's text followed by "/Token", so it changes with
            // the current product.
            get { return Product.ProductCode.ToString() + "/" + "Token"; }
        }

        /// <summary>
        /// Every listener added here is removed in UnsubscribeEvents with the same handler, so the
        /// two lists must stay in step; a handler left registered would keep being called and keep
        /// changing scores.
        /// </summary>
        public override void SubscribeEvents()
        {
            Events.AddListener<GameStateEvent>(OnGameState);
            Events.AddListener<BoardStateEvent>(OnBoardState);
            Events.AddListener<TokenAddEvent>(OnTokenAdd);
            Events.AddListener<TokenGrabEvent>(OnTokenGrab);
            Events.AddListener<TokenSacrificeEvent>(OnTokenSacrifice);
        }
        public override void UnsubscribeEvents()
        {
            Events.RemoveListener<GameStateEvent>(OnGameState);
            Events.RemoveListener<BoardStateEvent>(OnBoardState);
            Events.RemoveListener<TokenAddEvent>(OnTokenAdd);
            Events.RemoveListener<TokenGrabEvent>(OnTokenGrab);
            Events.RemoveListener<TokenSacrificeEvent>(OnTokenSacrifice);
        }

        /// <summary>
        /// Only raises the projected total, since CalculateTotalScore is started with setScore left
        /// false; with no campaign player nothing is computed.
        /// </summary>
        protected virtual void OnGameReady()
        {
            Log.Debug(string.Format("BoardScore.OnGameReady()"));

            IBoard board = (IBoard)Game.Controller;
            ICampaign campaign = Game.Campaign;
            IPlayer player = Game.Campaign.Player;
            if (player != null)
            {
                StartCoroutine(CalculateTotalScore(board, campaign, player));
            }
        }
        protected virtual void OnGameState(GameStateEvent e)
        {
            switch (e.State)
            {
                case GameState.Ready:
                    OnGameReady();
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Sums a bonus over the tokens in the board's move region: numbers 16 to 18 add pie_score,
        /// 19 or 20 add om_score, and other numbers add nothing. For example, tokens 17 and 19 give
        /// 1500 + 15000 = 16500, and with a player score of 1000 the target event carries 17500.
        /// The whole body runs in the coroutine's first step; the final yield only ends it.
        /// </summary>
        public IEnumerator CalculateTotalScore(IBoard board, ICampaign campaign, IPlayer player, bool setScore = false)
        {
            Log.Debug(string.Format("Braletix.BoardScore.CalculateTotalScore( setScore={0})",setScore));

            int currentScore = player.Score;
            int currentBonus = 0;
            var bonusTokens = new List<Token>();
            // MoveRegion yields indices into board.Tokens, not the tokens themselves.
            foreach (var iToken in board.MoveRegion)
            {
                Token token = board.Tokens[iToken];
                switch (token.Number)
                {
                    case 16:
                    case 17:
                    case 18:
                        currentBonus += pie_score;
                        if(setScore){ bonusTokens.Add(token); }
                        break;
                    case 19:
                    case 20:
                        currentBonus += om_score;
                        if(setScore){ bonusTokens.Add(token); }
                        break;
                    default:
                        break;
                }
            }
            // The target event is raised on both paths and before any score is written, so
            // listeners see the projected total even when setScore is false.
            Events.Raise(new BoardTargetScoreEvent()
            {
                Board = board,
                Campaign = campaign,
                Player = player,
                Score = currentScore + currentBonus
            });

            // Only the level bonus path sets setScore. It writes the total and then either
            // animates the bonus tokens, whose coroutine raises the done event at its end, or
            // raises the done event at once when no token scored.
            if(setScore){
                player.Score = currentScore + currentBonus;
                if(bonusTokens.Count > 0){
                    StartCoroutine( AnimateScoreBonus(bonusTokens, board, campaign, player));

                    // This event carries only the bonus, not the new total, and its label marks it
                    // as a bonus for display.
                    Events.Raise(new BoardScoreEvent ()
                    {
                        Board = board,
                        Campaign = campaign,
                        Player = player,
                        Score = currentBonus,
                        label = "Bonus: ",
                    });
                } else {
                    Events.Raise(new BoardScoreBonusDoneEvent ()
                    {
                    });
                }
            }
            yield return null;
        }

        /// <summary>
        /// Flares each token in list order, then destroys every token's GameObject and raises the
        /// done event that closes the level bonus flow started in CalculateTotalScore.
        /// </summary>
        public IEnumerator AnimateScoreBonus ( List<Token> tokens, IBoard board, ICampaign campaign, IPlayer player)
        {
            this.Timeout(flareDelay);
            var flareScale = new Vector3(flareScaleAmount,flareScaleAmount,flareScaleAmount);
            Coroutine grow = null;
            Coroutine shrink = null;
            float scaleUpDur = flareDuration;
            float scaleDownDur = flareDuration;
            float delay = flareDelay;
            EaseType easeType = flareEaseType;

            foreach (var token in tokens)
            {
                grow = StartCoroutine(token.ScaleBy(flareScale,scaleUpDur,easeType));
                yield return grow;
                yield return WaitRealtimeFor(delay);
                // The shrink by the negated scale starts once the grow and the delay are over.
                // Each token waits for the previous token's grow and shrink before starting its
                // own.
                shrink = StartCoroutine(token.ScaleBy(flareScale*-1,scaleDownDur,easeType));
                yield return shrink;

            }

            // Destruction starts only after every flare has finished, so no token is removed while
            // another is still animating.
            foreach (var iToken in tokens)
            {
                // The TransformModel component is destroyed first when present, then the whole
                // GameObject.
                var transformModel = iToken.GameObject.GetComponent<TransformModel>();
                if (transformModel != null)
                {
                    Object.Destroy(transformModel);
                }
                Object.Destroy(iToken.GameObject);
            }
            Events.Raise(new BoardScoreBonusDoneEvent(){});
            yield return null;
        }

        /// <summary>
        /// Waits duration seconds of scaled time when run as a coroutine.
        /// </summary>
        protected IEnumerator Timeout(float duration)
        {
            return WaitFor.Seconds(duration);
        }

        /// <summary>
        /// Waits duration seconds of real time, so the wait ignores Time.timeScale.
        /// </summary>
        protected WaitForSecondsRealtime WaitRealtimeFor(float duration)
        {
            return new WaitForSecondsRealtime(duration);
        }

        void OnBoardState(BoardStateEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardScore.OnBoardState({0})",e));
            switch (e.State)
            {
                case BoardState.GameOver:
                    Log.Debug(string.Format("Braletix.BoardScore.OnBoardState() GameOver (no more moves)"));
                    // Game over moves the first player's whole score to the last player: the first
                    // drops to zero with a negative event, and the last gains the same amount. For
                    // example, a first player holding 42000 ends at 0 and the last gains 42000.
                    var playerDec = e.Campaign.Players.First();
                    var scoreDec = playerDec.Score;
                    playerDec.Score = 0;
                    
                    Events.Raise(new BoardScoreEvent ()
                    {
                        Board = e.Board,
                        Campaign = e.Campaign,
                        Player = playerDec,
                        Score = -scoreDec
                    });
                    var playerInc = e.Campaign.Players.Last();
                    playerInc.Score += scoreDec;
                    
                    Events.Raise(new BoardScoreEvent ()
                    {
                        Board = e.Board,
                        Campaign = e.Campaign,
                        Player = playerInc,
                        Score = scoreDec
                    });
                    break;
                // LevelBonus writes the total to the player and animates the bonus, while Resolved
                // below only raises the projected target.
                case BoardState.LevelBonus:
                    Log.Debug(string.Format("Braletix.BoardScore.OnBoardState() LevelBonus"));
                    StartCoroutine(CalculateTotalScore(e.Board, e.Campaign, e.Campaign.Player, true));
                    break;
                case BoardState.Resolved:
                    Log.Debug(string.Format("Braletix.BoardScore.OnBoardState() Resolved"));
                    StartCoroutine(CalculateTotalScore(e.Board, e.Campaign, e.Campaign.Player));
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Scores an added token by kind: a particle gives ten times its number, so particle 7
        /// gives 70; a void gives void_score; any other kind is scored by number as in
        /// CalculateTotalScore. An unknown number logs a warning and leaves the score at 0.
        /// </summary>
        void OnTokenAdd(TokenAddEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardScore.OnTokenAdd({0})",e));
            var token = e.TokenNew;
            var score = 0;
            if(token.Kind == TokenKind.Particle){
                score = token.Number*10;
            } else if(token.Kind == TokenKind.Void){
                score = void_score;
            }
            else {
                switch (token.Number)
                {
                    case 16:
                    case 17:
                    case 18:
                        score = pie_score;
                        break;
                    case 19:
                    case 20:
                        score = om_score;
                        break;
                    default:
                        Log.Warning(string.Format("Braletix.BoardScore.OnTokenAdd({0}) unhandled score for token number: {1}", e, token.Number));
                        break;
                }
            }            
            // A zero score, from an unhandled number or a particle numbered 0, changes nothing and
            // raises no event.
            if(score != 0){
                IPlayer player = e.Campaign.Player;
                player.Score += score;
                Events.Raise(new BoardScoreEvent ()
                {
                    Board = e.Board,
                    Campaign = e.Campaign,
                    Player = player,
                    Score = score
                });
            }
        }
        /// <summary>
        /// Every grab is worth void_score, and a proto token adds its number's bonus, so proto 17
        /// gives 150000 + 1500 = 151500. The last player gains it and the first player pays it.
        /// </summary>
        void OnTokenGrab(TokenGrabEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardScore.OnTokenGrab({0})",e));
            var token = e.Token;
            var score = void_score;
            if(token.Kind == TokenKind.Proto)
            {
                switch (token.Number)
                {
                    case 16:
                    case 17:
                    case 18:
                        score += pie_score;
                        break;
                    case 19:
                    case 20:
                        score += om_score;
                        break;
                    default:
                        Log.Warning(string.Format("Braletix.BoardScore.OnTokenGrab({0}) unhandled score for token number: {1}", e, token.Number));
                        break;
                }
            }
            
            // With a single player, First and Last return the same player, so that player is both
            // credited and debited.
            var playerDec = e.Campaign.Players.First();
            var playerInc = e.Campaign.Players.Last();
            playerInc.Score += score;
            Events.Raise(new BoardScoreEvent ()
            {
                Board = e.Board,
                Campaign = e.Campaign,
                Player = playerInc,
                Score = score
            });
            // When the first player holds less than the grab score, their score is clamped at zero
            // and the shortfall goes to the last player on top of the full score; with 40000 held
            // against 150000, the first ends at 0 and the last gains 150000 + 110000.
            if(playerDec.Score < score){
                var scoreNeg = (score -playerDec.Score);
                playerDec.Score = 0;
                Events.Raise(new BoardScoreEvent ()
                {
                    Board = e.Board,
                    Campaign = e.Campaign,
                    Player = playerDec,
                    Score = -score
                });
                
                playerInc.Score += scoreNeg;
                Events.Raise(new BoardScoreEvent ()
                {
                    Board = e.Board,
                    Campaign = e.Campaign,
                    Player = playerInc,
                    Score = scoreNeg
                });
            } else {
                // Otherwise the debit is exact, and the first player's score stays at zero or
                // above.
                playerDec.Score -= score;
                Events.Raise(new BoardScoreEvent ()
                {
                    Board = e.Board,
                    Campaign = e.Campaign,
                    Player = playerDec,
                    Score = -score
                });
            }
        }
        /// <summary>
        /// A sacrifice costs the first player void_score. The last player gains only when the first
        /// cannot cover it: the first is clamped at zero and the last gains the shortfall, so a
        /// first player holding 30000 gives the last 120000.
        /// </summary>
        void OnTokenSacrifice(TokenSacrificeEvent e)
        {
            Log.Debug(string.Format("Braletix.BoardScore.OnBoardTokenSacrifice({0})",e));
            var score = void_score;
            var player = e.Campaign.Players.First();
            if(player.Score < score){
                var scoreNeg = (score -player.Score);
                player.Score = 0;
                Events.Raise(new BoardScoreEvent ()
                {
                    Board = e.Board,
                    Campaign = e.Campaign,
                    Player = player,
                    Score = -score
                });
            
                player = e.Campaign.Players.Last();
                player.Score += scoreNeg;
                Events.Raise(new BoardScoreEvent ()
                {
                    Board = e.Board,
                    Campaign = e.Campaign,
                    Player = player,
                    Score = scoreNeg
                });
            } else {
                player.Score -= score;
                Events.Raise(new BoardScoreEvent ()
                {
                    Board = e.Board,
                    Campaign = e.Campaign,
                    Player = player,
                    Score = -score
                });
            }      
        }
    }
}
