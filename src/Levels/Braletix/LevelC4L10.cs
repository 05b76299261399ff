/*
 * Builds a level with one AutoRefill bag that holds every odd number from 1 to 13 once in each of
 * the three flavors, and shares that bag with all spawn points. Entries are added in ascending
 * order of number, and within each number in the order circle, square, triangle. That gives 21 Add
 * calls, each with 1.
 */
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L10 : BaseLevel
    {
        public LevelC4L10(int number) : base(number) { }

        public LevelC4L10(LevelMetadata metadata) : base(metadata) { }

        /// <summary>
        /// Runs base.Build() first, then creates the bag from the inherited Prng, fills it and sets
        /// its mode. Only after all of that does it assign the bag, so no spawn point receives a
        /// partly filled bag.
        /// </summary>
        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC4L10.Build()");

            base.Build();

            ShuffleBag = new ShuffleBag(Prng);
            // Each number takes three consecutive lines, one per flavor, which keeps the flavors
            // balanced. When a number is added or removed, all three of its lines must change, or
            // one flavor ends up with more entries than the others.
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 1 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 1 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 1 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 3 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 3 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 3 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 5 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 5 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 5 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 7 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 7 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 7 }, 1);
            // No even number is added, so this bag only ever contains 1, 3, 5, 7, 9, 11 and 13.
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 9 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 9 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 9 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 11 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 11 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 11 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 13 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 13 }, 1);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 13 }, 1);
            // Every one of the 21 entries has amount 1, so no number or flavor is weighted above
            // another. The mode is set only after the last entry.
            ShuffleBag.mode = ShuffleBagMode.AutoRefill;

            // then iterate over Spawn Points to assign the shuffle bag
            foreach (ISpawnPoint spawnPoint in SpawnPoints)
                spawnPoint.ShuffleBag = ShuffleBag;

            return this;
        }
    }
}
