/*
 * Event types for driving and observing the command player: load, play, single command play,
 * playback speed, reload and state. Each derives from CommandEvent, so all of them share Id,
 * Flags, Duration, Sender and Handled. Across these classes, Handled false marks a request and
 * Handled true a reply.
 */
using Newtonsoft.Json;
using BRIREVAN.Events;
using UnityEngine;

namespace BRIREVAN.Commands
{
    public class CommandPlayerLoadEvent : CommandEvent
    {
        public CommandPlayerLoadEvent()
            : base()
        {
        }

        public string Filename { get; set; }
        public bool LoadFromResource { get; set; }
        public bool SkipControllerInitialization { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, Filename {1}, LoadFromResource {2}, SkipControllerInitialization {3}", base.ToString(), Filename, LoadFromResource, SkipControllerInitialization);
        }
    }

    public class CommandPlayerPlayEvent : CommandEvent
    {
        public CommandPlayerPlayEvent() 
            : base()
        {
        }
    }

    /// <summary>
    /// Wraps the individual command being played. The progress controller reads the player's index
    /// when this arrives handled.
    /// </summary>
    public class CommandPlayerPlaySingleEvent : CommandEvent
    {
        public CommandPlayerPlaySingleEvent()
            : base()
        {
        }

        public CommandEvent CommandEvent { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, CommandEvent {1}", base.ToString(), CommandEvent);
        }
    }

    public class CommandPlayerPlaybackSpeedEvent : CommandEvent
    {
        public CommandPlayerPlaybackSpeedEvent()
            : base()
        {
        }

        public bool IncreaseSpeed { get; set; }
        public float TimeScale { get; set; }
        public bool Override { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, TimeScale {1}, Override {2}", base.ToString(), TimeScale, Override);
        }
    }

    public class CommandPlayerReloadEvent : CommandEvent
    {
        public CommandPlayerReloadEvent()
            : base()
        {
        }
    }

    public class CommandPlayerStateEvent : CommandEvent
    {
        /// <summary>
        /// Takes the sender in the constructor so receivers can tell which component raised the
        /// event; the progress and visibility components rely on this.
        /// </summary>
        public CommandPlayerStateEvent(MonoBehaviour sender)
            : base()
        {
            Sender = sender;
        }

        public CommandPlayerState State { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, State {1}", base.ToString(), State);
        }
    }
}
