using System;

namespace BRIREVAN.Commands
{
    /// <summary>
    /// Playback flags recorded with each command: Skip is never raised, NoPlay is not raised while
    /// playing, NoStep is not raised while stepping, and AutoPlay on the next command lets one step
    /// run on into it.
    /// </summary>
    [Flags]
    public enum CommandPlayerFlags
    {
        None = 0,
        Skip = 1,
        NoPlay = 2,
        NoStep = 4,
        AutoPlay = 8
    }
}
