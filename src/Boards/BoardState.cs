namespace BRIREVAN
{
    /// <summary>
    /// Board lifecycle, in the order a turn runs through it: select, move, resolve, fill, and at a
    /// level's end the bonus and level up. None is the unset default.
    /// </summary>
    public enum BoardState
    {
        None = 0,
        New,
        NewLevel,
        Loading,
        Ready,
        Select,
        Selecting,
        Unselecting,
        Move,
        Moving,
        Resolve,
        Resolving,
        Resolved,
        Fill,
        Filling,
        LevelBonus,
        LevelBonusDone,
        LevelUp,
        LevelingUp,
        LevelUpDone,
        GameOver,
    }
}
