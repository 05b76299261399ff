using FullSerializer;

namespace BRIREVAN.UI
{
    /// <summary>
    /// A screen listed under a scene in the application manifest.
    /// </summary>
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class ScreenMetadata
    {
        /// <summary>
        /// Gets or sets the screen id.
        /// </summary>
        /// <value>The id.</value>
        [fsProperty]
        public ScreenId Id { get; set; }

        /// <summary>
        /// Displays a screen, population of model.
        /// </summary>
        public override string ToString()
        {
            return $"{base.ToString()}, Id {Id}";
        }
    }
}
