namespace BRIREVAN.Commands
{
    /// <summary>
    /// The recorder writes commands only in Record.
    /// </summary>
    public enum CommandRecorderState
    {
        Disabled,
        Record
    }
}
