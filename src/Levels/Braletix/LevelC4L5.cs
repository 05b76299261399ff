/*
 * Builds a level in which each cardinal spawn gets a bag of a single number in all three flavors,
 * four tokens of each, with every bag set to AutoRefill. North draws 6s, East 12s, South 10s and
 * West 8s. Each bag is added to ShuffleBags before it is assigned to its direction.
 */
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L5 : BaseLevel
    {
        public LevelC4L5(int number):base(number)
        {
        }
        public LevelC4L5(LevelMetadata metadata):base(metadata)
        {
        }
        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC4L5.Build()"));
            base.Build ();

            ShuffleBags = new List<ShuffleBag> ();

            var bag = new ShuffleBag (Prng);
            bag.Id = "Sixes";
            // Four tokens for each of the three flavors makes 12 tokens, with each flavor making
            // up one third of the bag.
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 6 }, 4); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 6 }, 4); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 6 }, 4); 
            // The mode is set only after all three Adds, and the same step is repeated for each of
            // the four bags.
            bag.mode = ShuffleBagMode.AutoRefill;
            this.ShuffleBags.Add (bag);
            ShuffleBagNorth = bag;

            bag = new ShuffleBag (Prng);
            // The Id string is kept exactly as written; the bag it names holds 12s and goes to the
            // East spawn.
            bag.Id = "Tweleves";
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 12 }, 4); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 12 }, 4); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 12 }, 4); 
            bag.mode = ShuffleBagMode.AutoRefill;
            this.ShuffleBags.Add (bag);
            ShuffleBagEast = bag;

            bag = new ShuffleBag (Prng);
            // The 10s go to South and the 8s below go to West, so the numbers do not rise in
            // compass order.
            bag.Id = "Tens";
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 10 }, 4); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 10 }, 4); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 10 }, 4); 
            bag.mode = ShuffleBagMode.AutoRefill;
            this.ShuffleBags.Add (bag);
            ShuffleBagSouth = bag;

            bag = new ShuffleBag (Prng);
            bag.Id = "Eights";
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 8 }, 4); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 8 }, 4); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 8 }, 4); 
            bag.mode = ShuffleBagMode.AutoRefill;
            this.ShuffleBags.Add (bag);
            ShuffleBagWest = bag;

            return this;
        }
    }
}
