/*
 * After the base RandomLevel build, replaces the bag on every North deck spawn point with a new
 * AutoRefill bag holding a single circle stone. North draws are then circle stones only, while
 * other spawn points keep the bags set by the base build.
 */
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Core
{
    public class NorthCirclesLevel:RandomLevel
    {
        public NorthCirclesLevel(int number) : 
            base(number)
        {
        }

        public NorthCirclesLevel(LevelMetadata metadata) :
            base(metadata)
        {
        }

        protected override Level Build()
        {
            Log.Debug(string.Format("Core.NorthCirclesLevel.Build()"));

            base.Build();

            // override random spawn points
            ShuffleBag bag = new ShuffleBag(Prng);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Stone, Flavor = TokenFlavor.Circle, Number = 0 }, 1);

            bag.mode = ShuffleBagMode.AutoRefill;
            foreach (string spId in NorthDeckIds)
            {
                ISpawnPoint sp = SpawnPoints.Find(si => si.Id == spId);
                sp.ShuffleBag = bag;
            }

            return this;
        }
    }
}
