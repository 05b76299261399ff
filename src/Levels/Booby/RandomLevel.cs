/*
 * Sets up a random level with one magic square and fills its spawn points from two shared shuffle
 * bags. Every spawn point first gets a bag of 64 circle and 64 triangle stones. The North, South,
 * East and West deck points are then switched to a second bag holding one each of circle,
 * triangle, booby circle and booby triangle. Both bags use AutoRefill and each is shared, so all
 * points using one bag draw from the same sequence.
 */
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Booby
{
    public class RandomLevel:Level
    {
        public RandomLevel(int number) : 
            base(number)
        {
        }

        public RandomLevel(LevelMetadata metadata) :
            base(metadata)
        {
        }

        protected override void Initialize()
        {
            Log.Debug(string.Format("Booby.Level.Initialize()"));
            base.Initialize();
            
            // Assigned after base.Initialize, so this value overrides whatever the base sets.
            MagicSquaresPerLevel = 1;
        }

        protected override Level Build()
        {
            Log.Debug(string.Format("Booby.RandomLevel.Build()"));

            base.Build();

            ShuffleBag bag = new ShuffleBag(Prng);
            // 64 rounds of two adds give 128 equally weighted entries, an even circle and triangle
            // split.
            for (int i = 1; i <= 64; i++)
            {
                bag.Add(new TokenSerializer() { Kind = TokenKind.Stone, Flavor = TokenFlavor.Circle, Number = 0 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Stone, Flavor = TokenFlavor.Triangle, Number = 1 }, 1);
            }

            bag.mode = ShuffleBagMode.AutoRefill;

            //apply random spawn points normally
            foreach (ISpawnPoint sp in SpawnPoints)
            {
                sp.ShuffleBag = bag;
            }

            // set bag of Booby and standard tokens for NSEW decks
            bag = new ShuffleBag(Prng);
            // This deck bag is assigned after the loop over all spawn points, so deck points end
            // up with it rather than the stones-only bag.
            bag.Add(new TokenSerializer() { Kind = TokenKind.Stone, Flavor = TokenFlavor.Circle, Number = 0 }, 1);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Stone, Flavor = TokenFlavor.Triangle, Number = 1 }, 1);
            // boobies
            bag.Add(new TokenSerializer() { Kind = TokenKind.Booby, Flavor = TokenFlavor.BoobyCircle, Number = 2 }, 1);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Booby, Flavor = TokenFlavor.BoobyTriangle, Number = 3 }, 1);

            bag.mode = ShuffleBagMode.AutoRefill;

            // override standard spawn points for standard defined decks - North, South, East and West
            foreach (string spId in NorthDeckIds)
            {
                ISpawnPoint sp = SpawnPoints.Find(si => si.Id == spId);
                sp.ShuffleBag = bag;
            }

            foreach (string spId in SouthDeckIds)
            {
                ISpawnPoint sp = SpawnPoints.Find(si => si.Id == spId);
                sp.ShuffleBag = bag;
            }

            foreach (string spId in EastDeckIds)
            {
                ISpawnPoint sp = SpawnPoints.Find(si => si.Id == spId);
                sp.ShuffleBag = bag;
            }

            foreach (string spId in WestDeckIds)
            {
                ISpawnPoint sp = SpawnPoints.Find(si => si.Id == spId);
                sp.ShuffleBag = bag;
            }

            return this;
        }
    }
}
