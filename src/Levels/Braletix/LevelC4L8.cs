/*
 * Builds four directional bags that each hold only a few tokens, one copy of each. North, East and
 * West each get a single 5, in Triangle, Square and Circle, and South gets the three Proto tokens
 * 16, 17 and 18. Each bag is added to ShuffleBags and then assigned to its direction; no mode is
 * set, so every bag keeps whatever mode a new ShuffleBag starts with.
 */
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L8 : BaseLevel
    {
        public LevelC4L8(int number):base(number)
        {
        }
        public LevelC4L8(LevelMetadata metadata):base(metadata)
        {
        }
        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC4L8.Build()"));
            base.Build ();

            ShuffleBags = new List<ShuffleBag> ();

            var bag = new ShuffleBag (Prng);
            bag.Id = "TriangleFives";
            // The North bag holds only one token, so from the first draw on it depends entirely on
            // how ShuffleBag handles a bag in its starting mode.
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 5 }, 1); 
            this.ShuffleBags.Add (bag);
            ShuffleBagNorth = bag;

            bag = new ShuffleBag (Prng);
            bag.Id = "Pi";
            // Numbers 16, 17 and 18 pair with Circle, Square and Triangle, the same pairing used
            // for Proto tokens in LevelC4L4 and LevelC4L9.
            bag.Add (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Circle, Number = 16 }, 1); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Square, Number = 17 }, 1); 
            bag.Add (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Triangle, Number = 18 }, 1); 
            this.ShuffleBags.Add (bag);
            ShuffleBagSouth = bag;

            bag = new ShuffleBag (Prng);
            bag.Id = "SquareFives";
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 5 }, 1); 
            this.ShuffleBags.Add (bag);
            ShuffleBagEast = bag;

            bag = new ShuffleBag (Prng);
            bag.Id = "CircleFives";
            bag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 5 }, 1); 
            this.ShuffleBags.Add (bag);
            ShuffleBagWest = bag;

            return this;
        }
    }
}
