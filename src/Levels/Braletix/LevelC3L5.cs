/*
 * Builds a level whose single bag comes from the inherited ShuffleBagSequence helper, fed a fixed
 * list of 20 numbers. The bag is then switched to SequenceThenAuto and given a reserve of circle
 * 5s added with 8, and every spawn point receives this same bag.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC3L5 : BaseLevel
    {
        public LevelC3L5(int number) : base(number) { }

        public LevelC3L5(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC3L5.Build()");
            
            base.Build();

            // The run falls from 9 to 2, rises back to 8, then weaves between 7 and 4 before
            // ending on 6.
            var bakedShuffle = new List<int> { 9, 8, 7, 6, 5, 4, 3, 2, 3, 4, 5, 6, 7, 8, 7, 6, 5, 4, 5, 6 };
            ShuffleBag = ShuffleBagSequence(bakedShuffle, "Sequence");
            ShuffleBag.mode = ShuffleBagMode.SequenceThenAuto;
            ShuffleBag.AddReserve(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 5 }, 8);

            // then iterate over Spawn Points to assign the shuffle bag
            foreach (ISpawnPoint spawnPoint in SpawnPoints)
                spawnPoint.ShuffleBag = ShuffleBag;

            return this;
        }
    }
}
