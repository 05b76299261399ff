using System.Collections.Generic;
using System.Linq;
using FullSerializer;

namespace BRIREVAN.UI
{
    /// <summary>
    /// SceneData class.
    /// </summary>
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class SceneMetadata
    {
        /// <summary>
        /// SceneData constructor.
        /// </summary>
        public SceneMetadata()
        {
            // Screens is never null after construction, so ToString and callers can read
            // Screens.Count without a check.
            Initialize();
        }

        /// <summary>
        /// Gets or sets the Screens.
        /// </summary>
        /// <value>The Screens.</value>
        [fsProperty]
        public List<ScreenMetadata> Screens { get; set; }

        /// <summary>
        /// Gets or sets the scene path.
        /// </summary>
        /// <value>The scene path.</value>
        [fsProperty]
        public string Path { get; set; }

        public string Name
        {
            // Recomputed from Path on every read.
            get { return GetName(); }
        }
       
        /// <summary>
        /// Initialize the object.
        /// </summary>
        public virtual void Initialize()
        {
            Screens = new List<ScreenMetadata>();
        }

       /// <summary>
       /// Gets the scene Name.
       /// </summary>
       /// <returns>The name.</returns>
        protected string GetName()
        {
            // Null or empty Path gives a null name rather than an empty string.
            if (string.IsNullOrEmpty(Path))
            {
                return null;
            }

            // Keeps the last path segment, then drops everything from the first dot. For example
            // "Assets/Scenes/Menu.unity" gives "Menu", and "a/b.c.d" gives "b".
            var fileName = Path.Split('/').Last();
            return fileName.Split('.').First();
        }

        /// <summary>
        /// Displays an scene, population of model.
        /// </summary>
        public override string ToString()
        {
            return $"{base.ToString()}, Path {Path}, Screens.Count {Screens.Count}";
        }
    }
}
