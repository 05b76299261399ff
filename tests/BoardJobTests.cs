using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BRIREVAN.Levels;
using Host;
using UnityEngine;
using Xunit;
using Board = BRIREVAN.Boards.Braletix.Board;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// The jobs around a Braletix level as the "BoardBraletix" scene holds them, started from the
    /// Start screen's Play: the score bark of a move, and the level-up panel of a won level with
    /// its stars, Replay and Share.
    /// </summary>
    [Collection("Player")]
    public class BoardJobTests : IDisposable
    {
        private readonly string data = Path.Combine(Path.GetTempPath(), "boardjobs-" + Path.GetRandomFileName());
        private readonly string dataPathBefore = Settings.DataPath;
        private readonly TextWriter outBefore = Player.Out;

        public BoardJobTests()
        {
            Player.Out = TextWriter.Null;
            Player.Reset();
            Settings.DataPath = null;
            Player.Start(new[] { "--data", data });
            Player.Run("click OnPlay");
        }

        public void Dispose()
        {
            Player.Reset();
            Player.Out = outBefore;
            Settings.DataPath = dataPathBefore;
            if (Directory.Exists(data))
            {
                Directory.Delete(data, true);
            }
        }

        private static Board Board => UnityEngine.Object.FindObjectOfType<Board>();

        private static Players.IPlayer Human => GameManager.Instance.Campaign.Players.First();

        private static string Text(string path) => GameObject.Find("BoardBraletix/Canvas/" + path).GetComponent<TMPro.TMP_Text>().text;

        private static string Particle(int number) => $"{{\"kind\":\"Particle\",\"flavor\":\"Circle\",\"number\":{number}}}";

        /// <summary>
        /// Wins the level with one move: every match tile but 3:3 already visited, 1s and 2s in a
        /// checkerboard around two 4s; then waits for the panel's three stars.
        /// </summary>
        private static void WinLevel()
        {
            Board board = Board;
            var tokens = new Dictionary<string, string> { { "3:2", Particle(4) }, { "3:3", Particle(4) } };
            var json = new StringBuilder("{\"tokens\":{");
            json.Append(string.Join(",", board.ActiveTiles.Select(key =>
            {
                Vector2 p = new Coordinate(key).Position;
                return $"\"{key}\":{(tokens.ContainsKey(key) ? tokens[key] : Particle(((int)(p.x + p.y)) % 2 + 1))}";
            })));
            json.Append("},\"highlightedTiles\":[" + string.Join(",", board.MatchRegion.Where(k => k != "3:3").Select(k => $"\"{k}\"")) + "]}");
            Assert.True(board.Deserialize(json.ToString()));

            Player.Run("drag 3 2 3 3");
            Player.Run("wait 7s");
            Assert.Equal(GameState.LevelUp, GameManager.Instance.State);
        }

        [Fact]
        public void ScoreOfAMoveIsBarkedOnTheHud()
        {
            List<Coordinate> move = Board.Moves.First();
            int number = Board.TokenAt(move[1]).Number;

            Player.Run($"drag {move[0].Key.Replace(':', ' ')} {move[1].Key.Replace(':', ' ')}");

            Assert.Equal(number * 2 * 10, Human.Score);
            Assert.Equal(string.Format("{0:n0}", Human.Score), Text("Bark"));
            Assert.Equal(string.Format("{0:n0}", Human.Score), Text("ScoreP1/Score"));
        }

        [Fact]
        public void WonLevelShowsThePanelWithItsStarsAndReplayStartsTheLevelAgain()
        {
            // what earlier runs of the program in this process left is finalized before the level is won
            GC.Collect();
            GC.WaitForPendingFinalizers();

            WinLevel();

            var badge = UnityEngine.Object.FindObjectOfType<LevelBadge>();
            Assert.NotNull(badge);
            Assert.True(badge.star1.On && badge.star2.On && badge.star3.On);
            Assert.Contains("buttons: Replay, LevelSelect, Share", Player.Show());

            Player.Run("click Replay");

            Assert.Equal(BoardState.Ready, Board.State);
            Assert.Equal(1, GameManager.Instance.Campaign.Level.Turn);
            Assert.Equal(0, GameManager.Instance.Campaign.Level.MagicSquares);
            Assert.Equal(0, Human.Score);
            Assert.Null(UnityEngine.Object.FindObjectOfType<LevelUpPanel>());
        }

        [Fact]
        public void ShareOnTheLevelUpPanelWritesTheCaptureAndOpensTheShareLink()
        {
            WinLevel();

            Player.Run("click Share");

            Assert.True(File.Exists(Path.Combine(data, "Braletix.png")));
            Assert.StartsWith("http://twitter.com/intent/tweet?text=I+love+Braletix.", Application.LastOpenedURL);
            Assert.True(GameObject.Find("BoardBraletix/Canvas/LevelUpPanel/Share/Icon").activeSelf);
        }
    }
}
