/*
 * Builds a level with one bag per cardinal direction, each filled with Particle tokens and, for
 * North and South, Proto tokens as well. Each bag is created fresh, given an Id, added to
 * ShuffleBags and assigned to its direction; no mode is set on any of them, so each keeps whatever
 * mode a new ShuffleBag starts with.
 */
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L4 : BaseLevel
    {
        public LevelC4L4(int number):base(number)
        {
        }
        public LevelC4L4(LevelMetadata metadata):base(metadata)
        {
        }
        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC4L4.Build()"));
            base.Build ();

            ShuffleBags = new List<ShuffleBag> ();

            var bag = new ShuffleBag (Prng);
            bag.Id = "SevensAndPi";
            // The second argument of Add sets how many of that token go in: this bag gets 4 + 2 +
            // 2 = 8 tokens, half of them Triangle 7s.
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 7 }, 4); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Circle, Number = 16 }, 2); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Square, Number = 17 }, 2); 
            this.ShuffleBags.Add (bag);
            ShuffleBagNorth = bag;

            bag = new ShuffleBag (Prng);
            bag.Id = "ThreesAndPi";
            // Triangle 3s and the Triangle Proto 18 go in at 6 to 3, so two of every three tokens
            // in the South bag are 3s.
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 3 }, 6); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Triangle, Number = 18 }, 3); 
            this.ShuffleBags.Add (bag);
            ShuffleBagSouth = bag;

            bag = new ShuffleBag (Prng);
            bag.Id = "FivesAndOms";
            // Every flavor of 5 goes in twice, for six tokens split evenly across the three
            // flavors.
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 5 }, 2); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 5 }, 2); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 5 }, 2); 
            this.ShuffleBags.Add (bag);
            ShuffleBagEast = bag;

            bag = new ShuffleBag (Prng);
            bag.Id = "CirclesAndOms";
            // The West bag has the same contents as the East bag, but it is a separate object with
            // its own Id, so draws from one do not affect the other.
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 5 }, 2); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 5 }, 2); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 5 }, 2); 
            this.ShuffleBags.Add (bag);
            ShuffleBagWest = bag;

            return this;
        }
    }
}
