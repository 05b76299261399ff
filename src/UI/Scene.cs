using UnityEngine;

namespace BRIREVAN.UI
{
    /// <summary>
    /// Scene class.
    /// </summary>
    public class Scene
    {
        /// <summary>
        /// Marks the field so flag values can be combined as a bitmask.
        /// </summary>
        [BitMask(typeof(ScreenFlags))]
        public ScreenFlags Flags;

        public Scene(ScreenId screenId, ScreenFlags flags)
        {
            ScreenId = screenId;
            Flags = flags;
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public ScreenId ScreenId { get; set; }

        /// <summary>
        /// Displays an screen, population of model.
        /// </summary>
        public override string ToString()
        {
            // Used for log output only.
            return $"{base.ToString()} ScreenId={ScreenId}";
        }
    }
}
