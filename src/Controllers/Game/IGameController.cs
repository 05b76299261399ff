namespace BRIREVAN.Controllers.Game
{
    /// <summary>
    /// The running game as the GameManager sees it: it writes and loads the game's state in the
    /// snapshot and resets it on a level change.
    /// </summary>
    public interface IGameController : IJsonSerializable, IResetable
    {
    }
}
