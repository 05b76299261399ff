namespace BRIREVAN
{
    /// <summary>
    /// States of the game, announced with GameStateEvent.
    /// </summary>
    public enum GameState
    {
        None,
        New,
        Loading,
        Started,
        Ready,
        NewLevel,
        LevelUp,
        GameOver
    }
}
