using Newtonsoft.Json;
using BRIREVAN.Events;
using UnityEngine;

namespace BRIREVAN.Commands
{
    /// <summary>
    /// A request to play the next command (or the next run of AutoPlay commands); the player's
    /// reply carries the command it is about to play.
    /// </summary>
    public class CommandPlayerStepEvent : CommandEvent
    {
        public CommandPlayerStepEvent()
            : base()
        {
        }

        public CommandEvent CommandEvent { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, CommandEvent {1}", base.ToString(), CommandEvent);
        }
    }

    /// <summary>
    /// A request to stop playback; Force also stops every coroutine the player runs, so the
    /// current command is cut short.
    /// </summary>
    public class CommandPlayerStopEvent : CommandEvent
    {
        public CommandPlayerStopEvent()
            : base()
        {
        }

        public bool Force { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, Force {1}", base.ToString(), Force);
        }
    }

    /// <summary>
    /// A request to drop the loaded commands; the player's reply follows once they are gone.
    /// </summary>
    public class CommandPlayerUnloadEvent : CommandEvent
    {
        public CommandPlayerUnloadEvent()
            : base()
        {
        }
    }
}
