namespace BRIREVAN
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Manages a list of coordinates and events notification when added and removed.
    /// </summary>
    public class CoordinateSelection
    {
        #region Events and Handlers

        /// <summary>
        /// Handler type for Add events.
        /// </summary>
        public delegate void OnAddEvent(CoordinateSelection sender, Coordinate coordinate);

        /// <summary>
        /// Static events fire for every CoordinateSelection instance; handlers use sender to tell
        /// them apart.
        /// </summary>
        public static event OnAddEvent OnAdd;

        /// <summary>
        /// Handler type for Remove events.
        /// </summary>
        public delegate void OnRemoveEvent(CoordinateSelection sender, Coordinate coordinate);

        public static event OnRemoveEvent OnRemove;

        #endregion

        /// <summary>
        /// Size is stored and exposed but is never checked against Count when adding.
        /// </summary>
        int size = 4;

        List<Coordinate> coordinates = new List<Coordinate>();

        public CoordinateSelection() { }

        public CoordinateSelection(int size)
        {
            this.size = size;
        }

        #region Accessors

        public int Size { get { return size; } }

        public int Count { get { return coordinates.Count; } }

        /// <summary>
        /// This returns the live list, so changing it directly skips the checks and events.
        /// </summary>
        public List<Coordinate> Coordinates { get { return coordinates; } }

        #endregion

        /// <summary>
        /// Add coordinates that have event notification.
        /// </summary>
        public CoordinateSelection Add(Coordinate coordinate)
        {
            // Rejected adds return without raising any event, and the return value does not show
            // that the add failed.
            if (!ValidAdd(coordinate))
            {
                return this;
            }

            coordinates.Add(coordinate);

            if (OnAdd != null)
            {
                OnAdd(this, coordinate);
            }
            return this;
        }

        /// <summary>
        /// Remove coordinates that have event notification.
        /// </summary>
        public CoordinateSelection Remove(Coordinate coordinate)
        {
            if (!Contains(coordinate))
            {
                return this;
            }

            coordinates.Remove(coordinate);

            if (OnRemove != null)
            {
                OnRemove(this, coordinate);
            }
            return this;
        }

        /// <summary>
        /// Removes all coordinates.
        /// </summary>
        public CoordinateSelection Clear()
        {
            // Iterates over a copy because Remove changes the list; OnRemove fires once for each
            // coordinate.
            var coordinatesCopy = new List<Coordinate>(coordinates);

            foreach (var coordinate in coordinatesCopy)
            {
                Remove(coordinate);
            }
            return this;
        }

        public bool ValidAdd(Coordinate coordinate)
        {
            // Removing the first coordinate makes the next one the reference, which can leave
            // earlier picks off its row or column.
            if (coordinates.Count < 1)
            {
                // Any coordinate can be added when list is empty.
                return true;
            }
            else if (Contains(coordinate))
            {
                // Can't add a coordinate that is already contained.
                return false;
            }
            else
            {
                // Only allow adding if in the same row or column as the first coordinate added.
                var c = coordinates.First();
                // A coordinate is accepted when it shares x or y with the first one, so the picks
                // follow one line only through that first coordinate.
                if (c.Position.x != coordinate.Position.x)
                {
                    if (c.Position.y != coordinate.Position.y)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool Contains(Coordinate coordinate)
        {
            // Uses Coordinate's own equality, so duplicates are judged the way Coordinate defines
            // equality.
            return coordinates.Contains(coordinate);
        }
    }
}
