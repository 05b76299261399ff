/*
 * Builds a level with one bag holding eight particles, taken in order from a fixed number list,
 * each with a flavor chosen via Prng, followed by a single Void token. The bag is set to
 * SequenceRepeat and shared by all spawn points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L13 : BaseLevel
    {
        public LevelC4L13(int number) : base(number) { }

        public LevelC4L13(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC4L13.Build()");

            base.Build();

            ShuffleBag = new ShuffleBag(Prng);

            List<TokenFlavor> flavorsList = new List<TokenFlavor> { TokenFlavor.Circle, TokenFlavor.Square, TokenFlavor.Triangle };
            int chooseFlavorIndex;
            List<int> bakedShuffle = new List<int> { 3, 1, 4, 1, 5, 9, 2, 6 };
            for (int i = 0; i < bakedShuffle.Count; i++)
            {
                // The flavor is picked once per entry during Build: the value from Prng.Random is
                // cast to int and used as the index into flavorsList.
                chooseFlavorIndex = (int)Prng.Random(0, 2);
                ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavorsList[chooseFlavorIndex], Number = bakedShuffle[i] }, 1);
            }
            // The Void entry, with no flavor and number 0, is added last, so it comes after the
            // eighth number and makes nine entries in all.
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Void, Flavor = TokenFlavor.None, Number = 0 }, 1);
            ShuffleBag.mode = ShuffleBagMode.SequenceRepeat;

            // then iterate over Spawn Points to assign the shuffle bag
            foreach (ISpawnPoint spawnPoint in SpawnPoints)
                spawnPoint.ShuffleBag = ShuffleBag;

            return this;
        }
    }
}
