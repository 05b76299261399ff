/*
 * Builds a level with two bags in ShuffleBags. The first holds 1s and 2s in all three flavors and
 * is bound to six directional fields. The second mixes 8s with single 1s and 2s and is bound only
 * to ShuffleBagEastCT. Because six fields hold one object, those six share whatever state that bag
 * keeps. No mode is set and no spawn point is assigned here.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L11 : BaseLevel
    {
        public LevelC4L11(int number) : base(number) { }

        public LevelC4L11(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC4L11.Build()");

            base.Build();
            ShuffleBags = new List<ShuffleBag>();

            ShuffleBag bag = new ShuffleBag(Prng);
            bag.Id = "OnesAndTwos";
            // Six entries, each added with 3, give a total amount of 18, split evenly between 1
            // and 2 and across the flavors.
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 1 }, 3);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 1 }, 3);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 1 }, 3);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 2 }, 3);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 2 }, 3);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 2 }, 3);
            // The bag is added to the list only once even though six fields refer to it, so
            // ShuffleBags ends up with exactly two entries.
            ShuffleBags.Add(bag);
            ShuffleBagNorth = bag;
            ShuffleBagSouth = bag;
            ShuffleBagWest = bag;
            ShuffleBagEastTT = bag;
            ShuffleBagEastCB = bag;
            ShuffleBagEastBB = bag;

            bag = new ShuffleBag(Prng);
            bag.Id = "EightsOnesAndTwos";
            // The 8s are added with 2 in each flavor, for a total of 6, and the 1s and 2s with 1
            // each, also a total of 6. Half of this bag's total amount of 12 is therefore 8s.
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 8 }, 2);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 8 }, 2);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 8 }, 2);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 1 }, 1);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 1 }, 1);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 1 }, 1);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 2 }, 1);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 2 }, 1);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 2 }, 1);
            ShuffleBags.Add(bag);
            ShuffleBagEastCT = bag;

            return this;
        }
    }
}
