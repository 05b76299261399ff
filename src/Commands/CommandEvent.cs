/*
 * Base for serializable command events. It adds an Id, player flags and a duration to Event, plus
 * a sender and a handled marker that exist only at runtime.
 */
using Newtonsoft.Json;
using BRIREVAN.Events;
using UnityEngine;

namespace BRIREVAN.Commands
{
    public class CommandEvent : Event
    {
        public CommandEvent()
        {
        }

        /// <summary>
        /// Excluded from JSON, so recorded commands keep only their data fields and none of this
        /// runtime state.
        /// </summary>
        [JsonIgnore]
        public MonoBehaviour Sender { get; set; }
        [JsonIgnore]
        public bool Handled { get; set; }

        public string Id { get; set; }

        public CommandPlayerFlags Flags { get; set; }
        public float Duration { get; set; }

        public override string ToString()
        {
            // The Id appears in the string only when it is set.
            if (Id != null)
            {
                return string.Format("{0}, Id {1}, Sender {2}, Handled {3}, Flags {4}", base.ToString(), Id, Sender, Handled, Flags);
            }
            else
            {
                return string.Format("{0}, Sender {1}, Handled {2}, Flags {3}", base.ToString(), Sender, Handled, Flags);
            }
        }
	}
}
