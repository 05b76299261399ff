/*
 * Holds one move as a pair of board coordinates, From and To, which are left unset, parsed from
 * two strings by Coordinate, or taken from existing coordinates.
 */
namespace BRIREVAN.Boards
{
    public class Move
    {
        public Move()
        {

        }

        public Move(string from, string to)
        {
            From = new Coordinate(from);
            To = new Coordinate(to);
        }

        public Move(Coordinate from, Coordinate to)
        {
            From = from;
            To = to;
        }

        public Coordinate From { get; set; }

        public Coordinate To { get; set; }

        public override string ToString()
        {
            // Puts the type's default text before both coordinates.
            return string.Format("{0}, From {1}, To {2}", base.ToString(), From, To);
        }
    }
}
