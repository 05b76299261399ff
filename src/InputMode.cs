namespace BRIREVAN
{
    /// <summary>
    /// The input device the player is using.
    /// </summary>
    public enum InputMode
    {
        None,
        Mouse,
        Keyboard,
        Controller
    }
}
