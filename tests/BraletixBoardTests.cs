using System.Collections.Generic;
using System.Linq;
using BRIREVAN.Boards;
using BRIREVAN.Events;
using BRIREVAN.Events.Braletix;
using BRIREVAN.Tokens;
using Host;
using Xunit;
using Board = BRIREVAN.Boards.Braletix.Board;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// The Braletix board as the "BoardBraletix" scene holds it, started from the Start screen's
    /// Play (the first level of C1) and played with drag input lines. Where a test needs a known
    /// board it loads a layout into the board, as a checkpoint load does.
    /// </summary>
    [Collection("Player")]
    public class BraletixBoardTests : PlayerTest
    {
        private readonly List<Event> heard = new List<Event>();
        private readonly Board board;

        public BraletixBoardTests()
        {
            Play();
            board = Board;
            Assert.NotNull(board);
            Assert.Equal(BoardState.Ready, board.State);
            EventManager.Instance.AddListener<TokenAddEvent>(Heard);
            EventManager.Instance.AddListener<TokenGrabEvent>(Heard);
            EventManager.Instance.AddListener<TokenSacrificeEvent>(Heard);
            EventManager.Instance.AddListener<BoardInvalidMoveEvent>(Heard);
            EventManager.Instance.AddListener<GameStateEvent>(OnGameState);
        }

        private void Heard(Event e)
        {
            heard.Add(e);
        }

        /// <summary>The prompts shown, read when the game state changes (the prompt fades out later).</summary>
        private readonly List<string> prompts = new List<string>();

        private void OnGameState(GameStateEvent e)
        {
            prompts.Add(CanvasText("Prompt"));
        }

        private static Players.IPlayer Braletix => GameManager.Instance.Campaign.Players.Last();

        [Fact]
        public void ValidMoveOfTheLevelAddsTheTokenItMakesAndScoresIt()
        {
            // the first level deals circles 5 and 1: a move puts one onto an equal one
            List<Coordinate> move = board.Moves.First();
            Token from = board.TokenAt(move[0]);
            Token to = board.TokenAt(move[1]);
            int number = to.Number;

            Player.Run(Drag(move[0].Key, move[1].Key));

            var add = Assert.IsType<TokenAddEvent>(Assert.Single(heard));
            Assert.Same(from, add.TokenFrom);
            Assert.Same(to, add.TokenTo);
            Assert.Equal(move[0], add.FromCoord);
            Assert.Equal(move[1], add.ToCoord);
            Assert.Equal((TokenKind.Particle, number * 2), (add.TokenNew.Kind, add.TokenNew.Number));
            // made where it landed; the refill may then move it on toward the centre
            Assert.Contains(add.TokenNew, board.Tokens.Values);
            // a particle scores ten times its number, barked and shown on the HUD
            Assert.Equal(number * 2 * 10, Human.Score);
            Assert.Equal(string.Format("{0:n0}", Human.Score), CanvasText("Bark"));
            Assert.Equal(string.Format("{0:n0}", Human.Score), CanvasText("ScoreP1/Score"));
            Assert.Equal(BoardState.Ready, board.State);
            Assert.Equal(board.ActiveTiles.Count, board.Tokens.Count);
            Assert.Equal(2, GameManager.Instance.Campaign.Level.Turn);
        }

        [Fact]
        public void ClickOnATokenThenOnTheTokenItGoesOntoMakesTheMove()
        {
            List<Coordinate> move = board.Moves.First();

            Player.Run("tap " + move[0].Key.Replace(':', ' '));
            Player.Run("tap " + move[1].Key.Replace(':', ' '));

            Assert.IsType<TokenAddEvent>(Assert.Single(heard));
        }

        [Fact]
        public void LevelWhoseLayoutNamesNoFileStartsOnItsSpawnedTokens()
        {
            Levels.ILevel next = GameManager.Instance.Campaign.Levels[1];
            next.Layout = "Missing";

            board.StartCoroutine(board.GotoLevelId(next.Id));
            Player.Run("wait 3s");

            Assert.Equal(BoardState.Ready, board.State);
            Assert.All(board.ActiveTiles, key => Assert.NotNull(board.TokenAt(new Coordinate(key))));
        }

        [Fact]
        public void DiagonalMoveIsInvalid()
        {
            Token from = board.TokenAt(new Coordinate("3:3"));

            Player.Run(Drag("3:3", "4:4"));

            var invalid = Assert.IsType<BoardInvalidMoveEvent>(Assert.Single(heard));
            Assert.Equal(new Coordinate("3:3"), invalid.From);
            Assert.Equal(new Coordinate("4:4"), invalid.To);
            Assert.Same(from, board.TokenAt(new Coordinate("3:3")));
            Assert.Equal(0, Human.Score);
        }

        [Fact]
        public void PieIntoAHotVoidIsGrabbedAndItsPointsGoToBraletix()
        {
            Layout(c => OmegaWhite, new Dictionary<string, string> { { "3:2", "{\"kind\":\"Proto\",\"number\":16}" }, { "3:3", Void(Board.HotPower) } });
            Human.Score = 200000;

            Player.Run(Drag("3:2", "3:3"));

            var grab = Assert.IsType<TokenGrabEvent>(Assert.Single(heard));
            Assert.Equal(16, grab.Token.Number);
            // void_score and pie_score move from the player to Braletix
            Assert.Equal(200000 - 151500, Human.Score);
            Assert.Equal(151500, Braletix.Score);
            Assert.Equal(TokenKind.Void, board.TokenAt(new Coordinate("3:3")).Kind);
        }

        [Fact]
        public void ParticleIntoAVoidIsSacrificedAtThePlayersCost()
        {
            Layout(c => OmegaWhite, new Dictionary<string, string> { { "3:2", Particle(5) }, { "3:3", Void(0) } });
            Human.Score = 100000;

            Player.Run(Drag("3:2", "3:3"));

            var sacrifice = Assert.IsType<TokenSacrificeEvent>(Assert.Single(heard));
            Assert.Equal(5, sacrifice.Token.Number);
            Assert.Equal(new Coordinate("3:2"), sacrifice.FromCoord);
            Assert.Equal(new Coordinate("3:3"), sacrifice.ToCoord);
            // void_score is more than the player holds: the player has none left, Braletix gets the rest
            Assert.Equal(0, Human.Score);
            Assert.Equal(50000, Braletix.Score);
            // the void grows by what it took
            Assert.Equal(5, board.TokenAt(new Coordinate("3:3")).Power);
        }

        [Fact]
        public void LevelIsOverWhenItsLastMatchTileIsVisited()
        {
            LayoutLastMove();

            Player.Run(Drag("3:2", "3:3"));

            Assert.Equal(GameState.LevelUp, GameManager.Instance.State);
            Assert.Equal(1, GameManager.Instance.Campaign.Level.MagicSquares);
            Assert.Equal(80, Human.Score);
            Assert.Contains("Level over. All tiles visited.", prompts);
        }

        [Fact]
        public void LevelBonusFlaresEachBonusToken()
        {
            LayoutLastMove();
            Token omega = board.TokenAt(new Coordinate("4:4"));
            omega.Number = 19;
            var watch = new UnityEngine.GameObject("Watch").AddComponent<LargestScale>();
            watch.watched = omega.transform;

            Player.Run("drag 3 2 3 3");

            // the grow by flareScaleAmount is over before the shrink starts
            Assert.True(watch.largest > 2f, $"largest scale {watch.largest}");
        }

        /// <summary>The largest x scale that the watched transform has shown at a frame's Update.</summary>
        private class LargestScale : UnityEngine.MonoBehaviour
        {
            public UnityEngine.Transform watched;
            public float largest;

            private void Update()
            {
                largest = System.Math.Max(largest, watched.localScale.x);
            }
        }

        [Fact]
        public void GameIsOverWhenNoMoveIsLeftAndBraletixTakesThePlayersPoints()
        {
            // white omegas, which never go onto each other, but two 5s
            Layout(c => OmegaWhite, new Dictionary<string, string> { { "3:2", Particle(5) }, { "3:3", Particle(5) } });

            Player.Run(Drag("3:2", "3:3"));

            Assert.Equal(BoardState.GameOver, board.State);
            Assert.Equal(GameState.GameOver, GameManager.Instance.State);
            Assert.Equal(0, Human.Score);
            Assert.Equal(100, Braletix.Score);
            Assert.Contains("No moves. All your points are belong to Braletix!", prompts);
        }
    }
}
