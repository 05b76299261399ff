/*
 * Builds a level with one shuffle bag, shared by every spawn point, so all of them draw from the
 * same object. The bag gets a fixed run of 32 entries that alternate between 1 and 14, and each
 * entry's flavor is picked with Prng. The bag also gets a reserve that holds every number from 1
 * to 14 in all three flavors. The bag is created only after base.Build() has run, and it is handed
 * to the spawn points only once it is fully filled.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC3L1 : BaseLevel
    {
        public LevelC3L1(int number) : base(number) { }

        public LevelC3L1(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC3L1.Build()");
            
            base.Build();
            
            // first define the shuffle bag
            ShuffleBag = new ShuffleBag(Prng);

            // Thirty-two values alternating 1 and 14, starting 1, 14, 1, 14, so sixteen entries of
            // each number are added.
            var bakedShuffle = new List<int> { 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14, 1, 14 };
            ShuffleBag.mode = ShuffleBagMode.SequenceThenAuto;

            var flavors = new List<TokenFlavor> { TokenFlavor.Circle, TokenFlavor.Square, TokenFlavor.Triangle };
            for (int i=0; i < bakedShuffle.Count(); i++)
            {
                // The value from Prng.Random is cast to int and used as the index into flavors, so
                // each entry's flavor is fixed here, once, at build time rather than when the
                // token is drawn.
                var randomIndex = (int)Prng.Random(0, 2);
                ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[randomIndex], Number = bakedShuffle[i] }, 1);
            }
            // Fourteen numbers times three flavors gives 42 AddReserve calls, each with 1, so no
            // number or flavor in the reserve gets more than another.
            for (int i = 1; i <= 14; i++)
            {
                ShuffleBag.AddReserve(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = i }, 1);
                ShuffleBag.AddReserve(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = i }, 1);
                ShuffleBag.AddReserve(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = i }, 1);
            }

            // then iterate over Spawn Points to assign the shuffle bag
            foreach (ISpawnPoint spawnPoint in SpawnPoints)
                spawnPoint.ShuffleBag = ShuffleBag;

            return this;
        }
    }
}
