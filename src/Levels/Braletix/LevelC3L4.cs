/*
 * Builds a level with five bags kept in ShuffleBags. One holds circles 1 to 5 and is not tied to a
 * direction. Each of the other four is a Proto bag assigned to North, South, East or West, and
 * each holds a single kind of token added with 8. The four directional bags are separate objects,
 * although all of them are built with the same Prng.
 */
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Random;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC3L4 : BaseLevel
    {
        public LevelC3L4(int number) : base(number) { }

        public LevelC3L4(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            Log.Debug($"Braletix.LevelC3L4.Build()");
            base.Build();
            ShuffleBags = new List<ShuffleBag>();

            ShuffleBag bag = new ShuffleBag(Prng);
            bag.Id = "CircleOneToFive";
            // The outer loop runs twice, so each circle from 1 to 5 is added in two separate
            // calls, ten Add calls in all.
            for (int i = 0; i < 2; i++) { 
                for (int j = 1; j <= 5; j++)
                {
                    bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = j }, 1);
                }
            }            
            ShuffleBags.Add(bag);

            // North
            bag = new ShuffleBag(Prng);
            bag.Id = "CherryPi";
            bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.Circle, Number = 16 }, 8);
            ShuffleBagNorth = bag;
            ShuffleBags.Add(bag);

            // South
            bag = new ShuffleBag(Prng);
            bag.Id = "OmMinus";
            // Only this bag sets Charge, which makes its token negative; the other bags leave
            // Charge at its default.
            bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.Circle, Number = 20, Charge = TokenCharge.Negative }, 8);
            ShuffleBagSouth = bag;
            ShuffleBags.Add(bag);

            // East
            bag = new ShuffleBag(Prng);
            bag.Id = "BlueberryPi";
            bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.Triangle, Number = 18 }, 8);
            ShuffleBagEast = bag;
            ShuffleBags.Add(bag);

            // West
            bag = new ShuffleBag(Prng);
            bag.Id = "LemonPi";
            bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.Square, Number = 17 }, 8);
            ShuffleBagWest = bag;
            ShuffleBags.Add(bag);
            
            return this;
        }
    }
}
