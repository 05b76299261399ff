/*
 * Builds a level with two AutoRefill bags of three entries each. North and West share a bag of
 * circle 1, square 2 and triangle 3, while South and East share a bag of circle 5, square 8 and
 * triangle 13. Within each bag, every flavor appears with only one number.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L12 : BaseLevel
    {
        public LevelC4L12(int number) : base(number) { }

        public LevelC4L12(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC4L12.Build()");

            base.Build();
            ShuffleBags = new List<ShuffleBag>();

            ShuffleBag bag = new ShuffleBag(Prng);
            bag.Id = "OneTwoThree";
            // Every entry in both bags is added with 4, giving each bag a total amount of 12 with
            // no entry weighted above another.
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 1 }, 4);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 2 }, 4);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 3 }, 4);
            bag.mode = ShuffleBagMode.AutoRefill;
            ShuffleBags.Add(bag);
            ShuffleBagNorth = bag;
            ShuffleBagWest = bag;

            bag = new ShuffleBag(Prng);
            bag.Id = "FiveEightThirteen";
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 5 }, 4);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 8 }, 4);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 13 }, 4);
            bag.mode = ShuffleBagMode.AutoRefill;
            ShuffleBags.Add(bag);
            ShuffleBagSouth = bag;
            ShuffleBagEast = bag;


            return this;
        }
    }
}
