using BRIREVAN.Extensions;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Puz
{
    //
    // Puz levels
    //

    public class LoadableLevel : Level
    {
        public LoadableLevel(int number) : base(number) { }
        public LoadableLevel(LevelMetadata metadata) : base(metadata) { }

        /// <summary>
        /// Builds only the base level; any bags come from each level's own spawnpoint data.
        /// </summary>
        protected override Level Build()
        {
            Log.Debug($"Puz.RandomLevel.Build()");
            base.Build();

            // Puz doesn't have an explicit bag of assets.
            // Each level may have its own bag defined for spawnpoints.

            return this;
        }
    }
}
