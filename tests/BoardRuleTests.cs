using System.Collections.Generic;
using System.Linq;
using BRIREVAN.Boards;
using BRIREVAN.Tokens;
using Xunit;
using Board = BRIREVAN.Boards.Braletix.Board;

namespace BRIREVAN.Tests
{
    /// <summary>
    /// The base Board rules (directions, matches along ranks and files, move geometry) asked of
    /// the Braletix board as the "BoardBraletix" scene holds it, started as BraletixBoardTests starts it.
    /// </summary>
    [Collection("Player")]
    public class BoardRuleTests : PlayerTest
    {
        private readonly Board board;

        public BoardRuleTests()
        {
            Play();
            board = Board;
            Assert.NotNull(board);
        }

        private static Coordinate At(string key)
        {
            return new Coordinate(key);
        }

        [Fact]
        public void CompassStepsReachTheNeighbourAndOffTheEdgeThereIsNoTile()
        {
            var steps = new Dictionary<Compass, string>
            {
                { Compass.North, "3:4" }, { Compass.East, "4:3" }, { Compass.South, "3:2" }, { Compass.West, "2:3" },
            };
            foreach (var step in steps)
            {
                Coordinate next = board.CoordinateAt(At("3:3"), step.Key);
                Assert.Equal(step.Value, next.Key);
                Assert.Equal(step.Key, board.MovementDirection(At("3:3"), next));
                Assert.Same(board.tiles[step.Value], board.TileAt(At("3:3"), step.Key));
            }
            Assert.Equal("3:6", board.CoordinateAt(At("3:3"), Compass.North, 3).Key);
            Assert.Equal("0:2", board.CoordinateAt(At("3:2"), Compass.West, 3).Key);

            // from the end of an arm, one more step leaves the board
            Assert.Equal("-1:2", board.CoordinateAt(At("0:2"), Compass.West).Key);
            Assert.Null(board.TileAt(At("0:2"), Compass.West));
            Assert.Null(board.TileAt(At("2:7"), Compass.North));
            // the corners beside the arms are not on the board
            Assert.Null(board.TileAt(At("1:2"), Compass.South));
        }

        [Fact]
        public void RankOrFileMatchesWhenItsFourTokensAreAllAlikeOrAllDifferent()
        {
            var serializers = new Dictionary<string, TokenSerializer>();
            void Put(string key, int number) =>
                serializers[key] = new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = number };

            // rank y=2: four alike
            Put("2:2", 5); Put("3:2", 5); Put("4:2", 5); Put("5:2", 5);
            // file x=3: four different (crossing the rank at 3:2)
            Put("3:3", 1); Put("3:4", 2); Put("3:5", 3);
            // file x=5: all adjacent pairs differ, but 5:2 and 5:4 are alike
            Put("5:3", 1); Put("5:4", 5); Put("5:5", 2);
            // file x=4: three different with a gap at 4:4; ranks y=3..5 have gaps at x=2
            Put("4:3", 2); Put("4:5", 4);

            List<List<string>> matches = board.Matches(serializers).ToList();

            Assert.Equal(2, matches.Count);
            List<string> rank = Assert.Single(matches, m => m.Contains("2:2"));
            Assert.Equal(new[] { "2:2", "3:2", "4:2", "5:2" }, rank);
            Assert.Equal(BoardAxis.Rank, board.MatchAxis(rank));
            List<string> file = Assert.Single(matches, m => m.Contains("3:5"));
            Assert.Equal(new[] { "3:2", "3:3", "3:4", "3:5" }, file);
            Assert.Equal(BoardAxis.File, board.MatchAxis(file));

            // filling the gap with a fourth different token makes file x=4 match too
            Put("4:4", 3);
            Assert.Contains(new List<string> { "4:2", "4:3", "4:4", "4:5" }, board.Matches(serializers));
        }

        [Fact]
        public void MoveIsOneTileAlongARankOrFileWithAnEndInTheMatchRegion()
        {
            // every tile holds a circle 5, so each move the geometry allows is an add
            const string five = "{\"kind\":\"Particle\",\"flavor\":\"Circle\",\"number\":5}";
            Layout(c => five, new Dictionary<string, string>());

            // inside the match region, and from the ring around it into it, either way round
            foreach (var (from, to) in new[] { ("3:3", "3:4"), ("4:3", "3:3"), ("1:3", "2:3"), ("3:6", "3:5") })
            {
                Assert.Equal(BoardMove.Swap, board.PossibleMove(At(from), At(to)));
                Assert.Equal(BoardMove.Add, board.ValidMove(At(from), At(to)));
                Assert.Equal(BoardMove.Add, board.ValidMove(At(to), At(from)));
            }

            // two tiles far, onto itself, out of the move region, and between ring tiles
            foreach (var (from, to) in new[] { ("3:3", "3:5"), ("2:3", "5:3"), ("3:3", "3:3"), ("1:3", "0:3"), ("1:2", "1:3"), ("2:0", "2:-1") })
            {
                Assert.Equal(BoardMove.None, board.PossibleMove(At(from), At(to)));
                Assert.Equal(BoardMove.None, board.ValidMove(At(from), At(to)));
            }

            // the 4x4 centre's 24 inner pairs and the 16 pairs across its edge, each once
            Assert.Equal(40, board.PossibleMoves.Count);
            Assert.Equal(80, board.Moves.Count);
        }
    }
}
