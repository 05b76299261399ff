namespace BRIREVAN
{
    /// <summary>
    /// The kind of game controller in use, guessed from its name.
    /// </summary>
    public enum ControllerKind
    {
        None,
        Xbox360,
        XboxOne,
        PS3,
        PS4,
        MFi,
        AppleTV
    }
}
