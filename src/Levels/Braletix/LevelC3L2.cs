/*
 * Builds a level with one AutoRefill bag holding two Proto tokens, square 17 and triangle 18, each
 * added with 8, and gives that same bag to every spawn point.
 */
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC3L2 : BaseLevel
    {
        public LevelC3L2(int number) : base(number) { }

        public LevelC3L2(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC3L2.Build()");
            base.Build();
            // The bag is created after base.Build(), because it takes the inherited Prng.
            ShuffleBag = new ShuffleBag(Prng);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.Square, Number = 17 }, 8);
            ShuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.Triangle, Number = 18 }, 8);
            ShuffleBag.mode = ShuffleBagMode.AutoRefill;
            // then iterate over Spawn Points to assign the shuffle bag
            foreach (ISpawnPoint spawnPoint in SpawnPoints)
                spawnPoint.ShuffleBag = ShuffleBag;
            return this;
        }
    }
}
