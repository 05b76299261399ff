namespace BRIREVAN.Controllers.Game
{
    /// <summary>
    /// Base of the component that runs a game (the board). It is an event handler, so it
    /// subscribes while enabled; the board announces itself to the GameManager with the
    /// GameControllerInitialize/Destroy events.
    /// </summary>
    public abstract class GameController : BRIREVAN.Events.EventHandler
    {
    }
}
