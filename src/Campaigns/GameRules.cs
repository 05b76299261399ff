using System;

namespace BRIREVAN
{
    /// <summary>
    /// Rules a campaign switches on for its boards; combined with bitwise or.
    /// </summary>
    [Flags]
    public enum GameRules
    {
        None = 0,
        ManualSelection = 1,
        ManualFill = 2,
        MoveValidation = 4,
        HighlightMatchingRegion = 8,
        SwapInMatchAreaOnly = 16,
        SharedHoleCard = 32
    }
}
