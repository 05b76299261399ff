using Newtonsoft.Json;

namespace BRIREVAN.Checkpoint {
    using BRIREVAN.Commands;

    /// <summary>
    /// Checkpoint load game event
    /// </summary>
    public class CheckpointLoadGameEvent: CommandEvent {

        /// <summary>
        /// Constructor
        /// </summary>
        public CheckpointLoadGameEvent(): base() {
        }

        /// <summary>
        /// Pretty print
        /// </summary>
        [JsonIgnore]

        new public bool PrettyPrint { get; set; }

        /// <summary>
        /// Data
        /// </summary>
        new public object Data { get; set; }
    }
}
