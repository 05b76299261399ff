namespace BRIREVAN.Utilities {
    /// <summary>
    /// A card number and how many cards carry it.
    /// </summary>
    public class Tuple<T1, T2> {
        public T1 Number { get; private set; }
        public T2 Count { get; private set; }

        public Tuple(T1 number, T2 count) {
            Number = number;
            Count = count;
        }
    }
}
