/*
 * Builds a level with three AutoRefill bags registered in ShuffleBags. North gets a bag of circle
 * 9s and South a bag of square 9s. East and West share one object that mixes triangle 10s with a
 * single triangle 1, 2 and 3. No spawn point is assigned a bag here, so the bags are reachable
 * only through the list and the directional fields.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L1 : BaseLevel
    {
        public LevelC4L1(int number) : base(number) { }

        public LevelC4L1(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC4L1.Build()");

            base.Build();
            ShuffleBags = new List<ShuffleBag>();

            // North
            ShuffleBag bag = new ShuffleBag(Prng);
            bag.Id = "CircleNines";
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 9 }, 4);
            bag.mode = ShuffleBagMode.AutoRefill;
            ShuffleBags.Add(bag);
            ShuffleBagNorth = bag;

            // South
            bag = new ShuffleBag(Prng);
            bag.Id = "SquareNines";
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 9 }, 4);
            bag.mode = ShuffleBagMode.AutoRefill;
            ShuffleBags.Add(bag);
            ShuffleBagSouth = bag;

            // East and West
            bag = new ShuffleBag(Prng);
            bag.Id = "Tens123";
            // The 10 is added with 8, against 1 for each of 1, 2 and 3. The amounts in this bag
            // therefore sum to 11, and eight of them belong to the 10.
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 10 }, 8);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 1 }, 1);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 2 }, 1);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 3 }, 1);

            bag.mode = ShuffleBagMode.AutoRefill;
            ShuffleBags.Add(bag);
            ShuffleBagEast = bag;
            ShuffleBagWest = bag;

            return this;
        }
    }
}
