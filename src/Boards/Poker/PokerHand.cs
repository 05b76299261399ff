namespace BRIREVAN.Boards.Poker {
    /// <summary>
    /// Poker hands from weakest to strongest, as HandEvaluator ranks them. The value is the score a
    /// hand earns (BoardScore.CalculateScore), and each name must match a LocalizationKey member.
    /// </summary>
    public enum PokerHand {
        NoHand = 0,
        Pair = 1,
        TwoPair = 2,
        ThreeOfAKind = 3,
        Straight = 4,
        Flush = 5,
        FullHouse = 6,
        FourOfAKind = 7,
        StraightFlush = 8,
        RoyalFlush = 9,
        FiveOfAKind = 10
    }
}
