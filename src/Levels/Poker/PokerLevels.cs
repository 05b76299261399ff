/*
 * Poker levels draw playing-card tokens from one shared bag. BaseLevel.Build fills the bag with
 * one card token per suit and number from 2 to 14, each repeated NumberOfDecks times. The bag is
 * single-shot and goes to every spawn point. The level counts as passed once fewer than five
 * tokens remain in it. TwoDeckLevel sets two decks before the base build runs.
 */
using BRIREVAN.Extensions;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using System.Collections.Generic;

namespace BRIREVAN.Levels.Poker
{
    //
    // Base Poker level
    //

    public abstract class BaseLevel : Level
    {
        public BaseLevel(int number) : base(number) { }
        public BaseLevel(LevelMetadata metadata) : base(metadata) { }

        /// <summary>
        /// Must be set before BaseLevel.Build runs, since it is each card's count in the bag.
        /// </summary>
        public int NumberOfDecks { get; set; }      // 2 decks for Pair, Two Pair, Full House

        protected override Level Build()
        {
            Log.Debug($"Poker.BaseLevel.Build()");

            base.Build();

            List<TokenFlavor> flavors = new List<TokenFlavor>()
            {
                TokenFlavor.Heart,
                TokenFlavor.Diamond,
                TokenFlavor.Club,
                TokenFlavor.Spade,
            };

            var shuffleBag = new ShuffleBag(Prng);
            foreach (var flavor in flavors)
            {
                for (int i = 2; i <= 14; i++)
                {
                    // With 4 suits, 13 numbers and NumberOfDecks 2, the bag holds 4 × 13 × 2 = 104
                    // tokens.
                    shuffleBag.Add(new TokenSerializer() { Kind = TokenKind.Card, Flavor = flavor, Number = i }, NumberOfDecks);
                }
            }
            shuffleBag.mode = ShuffleBagMode.SingleShot;

            // random spawning
            foreach (var spawnpoint in SpawnPoints)
            {
                spawnpoint.ShuffleBag = shuffleBag;
            }
            ShuffleBag = shuffleBag;

            return this;
        }

        protected override bool GetIsLevelUp()
        {
            return ShuffleBag.contents.Count < 5;
        }
    }

    //
    // Two decks case (can do 5 etc.)
    //

    public class TwoDeckLevel : BaseLevel
    {
        public TwoDeckLevel(int number) : base(number) { }
        public TwoDeckLevel(LevelMetadata metadata) : base(metadata) { }

        protected override Level Build()
        {
            // Set before base.Build, which reads it.
            NumberOfDecks = 2;
            return base.Build();
        }
    }
}
