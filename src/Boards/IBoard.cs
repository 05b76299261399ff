using System.Collections.Generic;
using BRIREVAN.Tokens;

namespace BRIREVAN.Boards
{
    /// <summary>
    /// What events, huds and animations read from a board. Implemented by Board.
    /// </summary>
    public interface IBoard
    {
        BoardState State { get; }

        BoardPhase Phase { get; }

        SwipeAction SwipeAction { get; }

        Compass SwipeDirection { get; }

        bool Moved { get; }

        /// <summary>
        /// Tokens by coordinate key ("x:y").
        /// </summary>
        Dictionary<string, Token> Tokens { get; }

        /// <summary>
        /// The valid moves of this turn, each a pair of coordinates.
        /// </summary>
        List<List<Coordinate>> Moves { get; }

        List<string> MatchRegion { get; }

        List<string> MoveRegion { get; }

        List<string> HighlightedTiles { get; }

        BoardMove ValidMove(Coordinate from, Coordinate to);

        BoardAxis MatchAxis(List<string> match);

        Coordinate CoordinateAt(Token token);

        Coordinate CoordinateAt(Coordinate coordinate, Compass direction, int distance = 1);
    }
}
