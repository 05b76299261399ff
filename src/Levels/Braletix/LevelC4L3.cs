/*
 * Builds a level in which each spawn point gets its own bag from ShuffleBagSequence over one
 * 26-number list, named by that spawn point's Id and also recorded in ShuffleBags.
 */
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L3 : BaseLevel
    {
        public LevelC4L3(int number):base(number)
        {
        }
        public LevelC4L3(LevelMetadata metadata):base(metadata)
        {
        }
        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC4L3.Build()"));
            base.Build ();

            ShuffleBags = new List<ShuffleBag> ();

            // The list climbs from 5 to 14, falls to 1, then climbs again to 4, so it ends one
            // step below where it starts.
            var list = new List<int> {  5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 2, 3, 4 };

            foreach (var spawnPoint in SpawnPoints) 
            {
                var bag = this.ShuffleBagSequence (list, spawnPoint.Id);
                this.ShuffleBags.Add (bag);
                spawnPoint.ShuffleBag = bag;
            }
            return this;
        }
    }
}
