using Newtonsoft.Json;
using BRIREVAN.Events;
using UnityEngine;

namespace BRIREVAN.Commands
{
    /// <summary>
    /// A request to save the running recording under Filename. The reply carries the Filename it
    /// was saved under, or, when no name was given, the recording itself in Data.
    /// </summary>
    public class CommandRecorderSaveEvent : CommandEvent
    {
        public CommandRecorderSaveEvent()
            : base()
        {
        }

        public string Filename { get; set; }
        public string Data { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, Filename {1}, Data.Length {2}", base.ToString(), Filename, Data == null ? 0 : Data.Length);
        }
    }

    /// <summary>
    /// An unhandled event asks the recorder for its state; the recorder answers, and announces
    /// every change, with a handled one.
    /// </summary>
    public class CommandRecorderStateEvent : CommandEvent
    {
        public CommandRecorderStateEvent()
            : base()
        {
        }

        public CommandRecorderState State { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, State {1}", base.ToString(), State);
        }
    }
}
