namespace BRIREVAN
{
    /// <summary>
    /// Controller actions announced with InputActionEvent.
    /// </summary>
    public enum InputAction
    {
        East,
        West,
        Action3,
        Action4,
        Action5
    }
}
