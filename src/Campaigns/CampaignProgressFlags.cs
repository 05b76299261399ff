using System;

namespace BRIREVAN
{
    /// <summary>
    /// What a player has reached in one level. Flags accumulate and are saved by name.
    /// </summary>
    [Flags]
    public enum CampaignProgressFlags
    {
        None = 0,
        LevelStarted = 1,
        LevelComplete = 2,
        PerfectLevel = 4,
        DesignScore = 8
    }
}
