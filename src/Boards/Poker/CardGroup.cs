namespace BRIREVAN.Boards.Poker {
    /// <summary>
    /// The cards that share one key, e.g. all cards of one number.
    /// </summary>
    public class CardGroup<TKey, TValue> {
        public TKey Key { get; private set; }
        public TValue Cards { get; private set; }

        public CardGroup(TKey key, TValue cards) {
            Key = key;
            Cards = cards;
        }
    }
}
