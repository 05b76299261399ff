/*
 * Builds a Booby RandomLevel, then gives every North deck spawn point a new AutoRefill bag holding
 * a single circle stone. As a result, North draws only circle stones, while the South, East and
 * West decks keep the booby mix assigned by the base build.
 */
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Booby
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
            Log.Debug(string.Format("Booby.NorthCirclesLevel.Build()"));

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
