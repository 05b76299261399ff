using FullSerializer;
using System.Collections.Generic;


namespace BRIREVAN.Levels
{
	/// <summary>
	/// Holds an list of level metadatas.
	/// </summary>
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class LevelPackMetadata
    {
		/// <summary>
		/// Constructor.
		/// </summary>
        public LevelPackMetadata()
        {
            Initialize();
        }

        //
        // Properties
        //

		/// <summary>
		/// Levels in the pack.
		/// </summary>
        [fsProperty]
        public List<LevelMetadata> Levels
        {
            get; set;
        }

        //
        // Methods
        //

        /// <summary>
        /// Initialize the instance.
        /// </summary>
        public virtual void Initialize()
        {
            // Starts empty, so Levels is not null after construction.
            Levels = new List<LevelMetadata>();
        }

        /// <summary>
        /// Formats the properties as a readable string.
        /// </summary>
        /// <returns>Properties as a printable format.</returns>
        public override string ToString()
        {
            return string.Format("Levels.Count={0}", Levels.Count);
        }
    }
}
