/*
 * Zen levels draw stone tokens endlessly. Build gives every spawn point one shared auto-refilling
 * bag of 64 stones numbered 0 and 64 numbered 1. Initialize sets four magic squares per level
 * after the base setup. A Zen level's id is derived from its number and cannot be set.
 */
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Zen
{
    //
    // Zen levels
    //

    public class RandomLevel : Level
    {
        public RandomLevel(int number) : base(number) { }
        public RandomLevel(LevelMetadata metadata) : base(metadata) { }

        protected override void Initialize()
        {
            Log.Debug($"Zen.Level.Initialize()");
            base.Initialize();
            // Assigned after base.Initialize has run, so this is the value in place afterwards.
            MagicSquaresPerLevel = 4; // Zen special
        }

        protected override Level Build()
        {
            Log.Debug($"Zen.RandomLevel.Build()");

            base.Build();

            // random tokens
            var shuffleBag = new ShuffleBag(Prng);
            shuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Stone, Number = 0 }, 2 * 32);
            shuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Stone, Number = 1 }, 2 * 32);
            shuffleBag.mode = ShuffleBagMode.AutoRefill;

            // random spawning
            foreach (var spawnpoint in SpawnPoints)
            {
                spawnpoint.ShuffleBag = shuffleBag;
            }
            ShuffleBag = shuffleBag;

            return this;
        }

        protected override void SetNumber(int value)
        {
            number = value;
        }

        protected override string GetId()
        {
            // Number 7 gives the id "L7".
            return string.Format($"L{Number}");
        }

        protected override void SetId(string value)
        {
            // The given id is ignored; only an error is logged.
            Log.Error($"Zen.RandomLevel.SetId() NOT SUPPORTED IN ZEN PRODUCT");
            // do nothing
        }
    }
}
