/*
 * Gives each spawn point its own bag, built by the inherited ShuffleBagSequence helper from the
 * numbers 8, 1, 6, 1 and tagged with that spawn point's Id. Every bag is also kept in ShuffleBags.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L14 : BaseLevel
    {
        public LevelC4L14(int number) : base(number) { }

        public LevelC4L14(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC4L14.Build()");

            base.Build();
            ShuffleBags = new List<ShuffleBag>();
            List<int> bakedShuffle;
            ShuffleBag bag;

            bakedShuffle = new List<int> { 8, 1, 6, 1};
            foreach (ISpawnPoint spawnPoint in SpawnPoints)
            {
                // The same list object is passed on every pass of the loop; only the Id changes
                // from one spawn point to the next.
                bag = ShuffleBagSequence(bakedShuffle, spawnPoint.Id);
                ShuffleBags.Add(bag);
                spawnPoint.ShuffleBag = bag;
            }
            
            return this;
        }
    }
}
