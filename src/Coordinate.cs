namespace BRIREVAN
{
    using System;
    using System.Globalization;
    using UnityEngine;

    /// <summary>
    /// A tile position on the board. Its Key (and ToString) is "x:y", the form used for the board's
    /// tile and token dictionaries. Two coordinates are equal when they name the same tile.
    /// </summary>
    public class Coordinate : IEquatable<Coordinate>
    {
        public Coordinate() { }

        /// <summary>
        /// Builds the coordinate from its key, e.g. "3:1".
        /// </summary>
        public Coordinate(string key)
        {
            string[] parts = key.Split(':');
            Position = new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture),
                                   float.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        public Coordinate(Vector2 position)
        {
            Position = position;
        }

        /// <summary>
        /// Board-local position; one unit is one tile.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// "x:y" with both parts rounded to whole tiles.
        /// </summary>
        public string Key
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", X, Y); }
        }

        int X
        {
            get { return (int)Math.Round(Position.x); }
        }

        int Y
        {
            get { return (int)Math.Round(Position.y); }
        }

        public bool Equals(Coordinate other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Coordinate);
        }

        public override int GetHashCode()
        {
            return (X * 397) ^ Y;
        }

        public static bool operator ==(Coordinate a, Coordinate b)
        {
            if (ReferenceEquals(a, null))
            {
                return ReferenceEquals(b, null);
            }
            return a.Equals(b);
        }

        public static bool operator !=(Coordinate a, Coordinate b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return Key;
        }
    }
}
