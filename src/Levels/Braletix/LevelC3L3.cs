/*
 * Builds a level with three bags, all registered in ShuffleBags. One bag goes to North, and a
 * second is shared by South, East and West. The third bag, with Id "CircleOneToFive", holds
 * circles 1 to 5 and is only put in the list, not on a directional field. Unlike the single-bag
 * levels, this one assigns no bag to any spawn point and sets no mode.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC3L3 : BaseLevel
    {
        public LevelC3L3(int number) : base(number) { }

        public LevelC3L3(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC3L3.Build()");

            base.Build();
            // A fresh list is made on each Build, so ShuffleBags holds only the bags created in
            // this call.
            ShuffleBags = new List<ShuffleBag>();

            // circles 1 to 5
            ShuffleBag bag = new ShuffleBag(Prng);
            bag.Id = "CircleOneToFive";
            for (int i = 1; i <= 5; i++)
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = i }, 1);
            ShuffleBags.Add(bag);


            // North
            bag = new ShuffleBag(Prng);
            bag.Id = "SevensAndEights";
            // Two numbers times three flavors, each added with 2, gives six entries whose amounts
            // total 12.
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 7 }, 2);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 7 }, 2);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 7 }, 2);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 8 }, 2);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 8 }, 2);
            bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 8}, 2);
            ShuffleBagNorth = bag;
            ShuffleBags.Add(bag);

            // South, West, East
            bag = new ShuffleBag(Prng);
            bag.Id = "TenToThirteen";
            for (int i = 10; i <= 13; i++)
            {
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = i }, 2);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = i }, 2);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = i }, 2);
            }
            // All three fields refer to one object, so South, East and West share whatever state
            // that bag keeps. Four numbers times three flavors times 2 gives a total amount of 24.
            ShuffleBagSouth = bag;
            ShuffleBagEast = bag;
            ShuffleBagWest = bag;
            ShuffleBags.Add(bag);

            return this;
        }
    }
}
