using Newtonsoft.Json;

namespace BRIREVAN.Checkpoint {
    using BRIREVAN.Commands;

    /// <summary>
    /// Checkpoint load controller event
    /// </summary>
    public class CheckpointLoadControllerEvent: CommandEvent {

        /// <summary>
        /// Constructor
        /// </summary>
        public CheckpointLoadControllerEvent(): base() {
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
