/*
 * Sets up five Braletix levels, each a BaseLevel whose Build override calls base.Build, replaces
 * ShuffleBags with a new list, then fills token bags and wires them to slot properties named by
 * compass side and position. Each bag is created on the level's Prng, registered in ShuffleBags
 * and assigned to one or more slot properties. A bag assigned to several slots is one shared
 * instance, not a copy. Tokens are TokenSerializer values: numbered Particles with a shape flavor,
 * or Protos with a named flavor and no Number. Only LevelC5L1 calls Prng.Random while building;
 * the other four levels fix every token, and each Build returns the level itself.
 */
using BRIREVAN.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Levels
{
    namespace Braletix
    {
        /// <summary>
        /// First stage of the chapter. Eight bags get the same six numbers with the same shapes,
        /// each wired to a south or east slot. The north and west slots draw from four shared
        /// single-number supplies.
        /// </summary>
        public class LevelC5L1 : BaseLevel
        {
            /// <summary>
            /// Both constructors of each level only pass their argument, a level number or a
            /// LevelMetadata, on to BaseLevel; all level-specific setup happens in Build.
            /// </summary>
            public LevelC5L1(int number)
                : base(number)
            {
            }

            public LevelC5L1(LevelMetadata metadata)
                : base(metadata)
            {
            }

            /// <summary>
            /// Builds eight six-token bags for the south and east slots and four four-token bags
            /// for the north and west slots, with each of those four shared by two slots, and
            /// registers all twelve in ShuffleBags.
            /// </summary>
            protected override Level Build()
            {
                Log.Debug(string.Format("Braletix.LevelC5L1.Build()"));

                // base.Build runs first and ShuffleBags is assigned only afterwards, so any list
                // the base left there is replaced rather than extended.
                base.Build();

                ShuffleBags = new List<ShuffleBag>();

                // Each numbered bag is a separate instance added to ShuffleBags right after its Id
                // is set, so the list holds Bag1 through Bag8 in that order.
                ShuffleBag bag1 = new ShuffleBag(Prng);
                bag1.Id = "Bag1";
                ShuffleBags.Add(bag1);


                ShuffleBag bag2 = new ShuffleBag(Prng);
                bag2.Id = "Bag2";
                ShuffleBags.Add(bag2);

                ShuffleBag bag3 = new ShuffleBag(Prng);
                bag3.Id = "Bag3";
                ShuffleBags.Add(bag3);

                ShuffleBag bag4 = new ShuffleBag(Prng);
                bag4.Id = "Bag4";
                ShuffleBags.Add(bag4);

                ShuffleBag bag5 = new ShuffleBag(Prng);
                bag5.Id = "Bag5";
                ShuffleBags.Add(bag5);

                ShuffleBag bag6 = new ShuffleBag(Prng);
                bag6.Id = "Bag6";
                ShuffleBags.Add(bag6);

                ShuffleBag bag7 = new ShuffleBag(Prng);
                bag7.Id = "Bag7";
                ShuffleBags.Add(bag7);

                ShuffleBag bag8 = new ShuffleBag(Prng);
                bag8.Id = "Bag8";
                ShuffleBags.Add(bag8);

                // flavors is indexed by (int)Prng.Random(0, 2), so which of its three entries can
                // appear depends on that method's range; the same list is reused for the
                // single-number bags below.
                List<TokenFlavor> flavors = new List<TokenFlavor>() { TokenFlavor.Circle, TokenFlavor.Square, TokenFlavor.Triangle };
                List<int> numbers = new List<int>() { 1, 2, 3, 4, 5, 6 };
                // Draws come from the one Prng in sequence, six here and then four per
                // single-number bag, so adding or reordering a Random call shifts the shape every
                // later token gets.
                for(int k = 0; k < numbers.Count(); k++)
                {
                    // The shape is drawn once per number, before the eight Adds, and that single
                    // draw is what keeps number k the same shape in every bag; a draw inside each
                    // Add would let the bags differ.
                    int flavorIndex = (int)Prng.Random(0, 2);
                    bag1.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                    bag2.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                    bag3.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                    bag4.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                    bag5.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                    bag6.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                    bag7.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                    bag8.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                }

                // All eight numbered bags are set to SequenceRepeat; the four single-number bags
                // below never set mode and keep whatever ShuffleBag's constructor leaves.
                bag1.mode = ShuffleBagMode.SequenceRepeat;
                bag2.mode = ShuffleBagMode.SequenceRepeat;
                bag3.mode = ShuffleBagMode.SequenceRepeat;
                bag4.mode = ShuffleBagMode.SequenceRepeat;
                bag5.mode = ShuffleBagMode.SequenceRepeat;
                bag6.mode = ShuffleBagMode.SequenceRepeat;
                bag7.mode = ShuffleBagMode.SequenceRepeat;
                bag8.mode = ShuffleBagMode.SequenceRepeat;

                // Every bag holds the same numbers and shapes, so only the bag Id differs between
                // slots.
                ShuffleBagSouthLL = bag1;
                // Slots alternate south and east in bag order: Bag1 SouthLL, Bag2 EastTT, Bag3
                // SouthCL, Bag4 EastCT, Bag5 SouthCR, Bag6 EastCB, Bag7 SouthRR, Bag8 EastBB, and
                // each numbered bag feeds only its one slot.
                ShuffleBagEastTT = bag2;
                ShuffleBagSouthCL = bag3;
                ShuffleBagEastCT = bag4;
                ShuffleBagSouthCR = bag5;
                ShuffleBagEastCB = bag6;
                ShuffleBagSouthRR = bag7;
                ShuffleBagEastBB = bag8;

                // numbers is reassigned to four equal values, so the loop below runs four times
                // and adds four tokens of number 1; the same pattern repeats for 2, 3 and 4.
                numbers = new List<int>() { 1, 1, 1, 1};
                
                ShuffleBag onesbag = new ShuffleBag(Prng);
                onesbag.Id = "Ones";
                for (int k = 0; k < numbers.Count(); k++)
                {
                    // Here the shape is drawn once per token, so the four 1s in this bag can carry
                    // different shapes, unlike the numbered bags, where one draw is shared across
                    // bags.
                    int flavorIndex = (int)Prng.Random(0, 2);
                    onesbag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                }
                // The bag is added to ShuffleBags once even though two slots use it, so the list
                // ends with twelve bags: the eight numbered ones, then Ones, Twos, Threes and
                // Fours.
                ShuffleBags.Add(onesbag);

                // NorthLL and WestTT reference the same onesbag instance, so any state the bag
                // keeps between draws is common to both slots.
                ShuffleBagNorthLL = onesbag;
                ShuffleBagWestTT = onesbag;

                numbers = new List<int>() { 2, 2, 2, 2 };

                ShuffleBag twosbag = new ShuffleBag(Prng);
                twosbag.Id = "Twos";
                for (int k = 0; k < numbers.Count(); k++)
                {
                    int flavorIndex = (int)Prng.Random(0, 2);
                    twosbag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                }
                ShuffleBags.Add(twosbag);

                ShuffleBagNorthCL = twosbag;
                ShuffleBagWestCT = twosbag;

                numbers = new List<int>() { 3, 3, 3, 3 };

                ShuffleBag threesbag = new ShuffleBag(Prng);
                threesbag.Id = "Threes";
                for (int k = 0; k < numbers.Count(); k++)
                {
                    int flavorIndex = (int)Prng.Random(0, 2);
                    threesbag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                }
                ShuffleBags.Add(threesbag);

                ShuffleBagNorthCR = threesbag;
                ShuffleBagWestCB = threesbag;

                numbers = new List<int>() { 4, 4, 4, 4 };

                ShuffleBag foursbag = new ShuffleBag(Prng);
                foursbag.Id = "Fours";
                for (int k = 0; k < numbers.Count(); k++)
                {
                    int flavorIndex = (int)Prng.Random(0, 2);
                    foursbag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = numbers[k] });
                }
                ShuffleBags.Add(foursbag);

                // Fours closes the pattern: taking north in the order LL, CL, CR, RR and west in
                // the order TT, CT, CB, BB, the k-th slot on each side shares the bag of number k.
                ShuffleBagNorthRR = foursbag;
                ShuffleBagWestBB = foursbag;

                return this;
            }
        }

        /// <summary>
        /// Gives every one of the sixteen side slots its own bag: fourteen hold OmegaWhite Protos,
        /// NorthCL holds a fixed run of 2s alternating Circle and Triangle, and SouthCR holds
        /// Circle 13s.
        /// </summary>
        public class LevelC5L10 : BaseLevel
        {
            public LevelC5L10(int number)
                : base(number)
            {
            }

            public LevelC5L10(LevelMetadata metadata)
                : base(metadata)
            {
            }

            /// <summary>
            /// All sixteen bags are set to SequenceRepeat and none is shared, so the reused
            /// variable bag must be assigned to its slot before it is pointed at the next new
            /// ShuffleBag.
            /// </summary>
            protected override Level Build()
            {
                Log.Debug(string.Format("Braletix.LevelC5L10.Build()"));

                base.Build();

                ShuffleBags = new List<ShuffleBag>();

                ShuffleBag bag = new ShuffleBag(Prng);
                bag.Id = "NorthLL";
                // Proto tokens set only Kind and Flavor and leave Number unset; every Proto bag in
                // this level passes 6 as the second argument to Add.
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagNorthLL = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "NorthCL";
                // Six single Adds in Circle, Triangle order give this bag a fixed alternation of
                // shapes, all with Number 2; it is the only bag in the level that mixes two
                // shapes.
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 2 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 2 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 2 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 2 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 2 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 2 }, 1);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagNorthCL = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "NorthCR";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagNorthCR = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "NorthRR";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagNorthRR = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "EastTT";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagEastTT = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "EastCT";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagEastCT = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "EastCB";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagEastCB = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "EastBB";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagEastBB = bag;

                // South and west bags are created in reverse slot order, RR to LL and BB to TT,
                // which is also the order they take in ShuffleBags.
                bag = new ShuffleBag(Prng);
                bag.Id = "SouthRR";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagSouthRR = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "SouthCR";
                // SouthCR is the only other Particle slot: a single Circle 13 token added with the
                // argument 6.
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 13 }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagSouthCR = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "SouthCL";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagSouthCL = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "SouthLL";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagSouthLL = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "WestBB";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagWestBB = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "WestCB";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagWestCB = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "WestCT";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagWestCT = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "WestTT";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 6);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagWestTT = bag;

                return this;
            }
        }

        /// <summary>
        /// Mixes whole-side and per-slot bags: one bag feeds ShuffleBagNorth, the east and west
        /// slots get short fixed sequences that mirror each other, and the south side is split
        /// between a shared PiCherry bag and an OmegaBlack bag for SouthLL.
        /// </summary>
        public class LevelC5L11 : BaseLevel
        {
            public LevelC5L11(int number)
                : base(number)
            {
            }

            public LevelC5L11(LevelMetadata metadata)
                : base(metadata)
            {
            }

            protected override Level Build()
            {
                Log.Debug(string.Format("Braletix.LevelC5L11.Build()"));

                base.Build();

                ShuffleBags = new List<ShuffleBag>();

                ShuffleBag bag = new ShuffleBag(Prng);
                bag.Id = "North";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 13 }, 8);
                // Bags built from a single token, like this one, use AutoRefill, while the
                // four-entry sequence bags use SequenceRepeat; each bag's mode is set after its
                // tokens are added.
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                // This bag is assigned to ShuffleBagNorth instead of to individual north slots,
                // and it is the only north bag this level sets.
                ShuffleBagNorth = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "EastTT";
                // EastTT repeats 13, 4, 13, 4 and WestTT repeats 4, 13, 4, 13, so the two TT slots
                // start out of phase with each other.
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 13 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 13 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagEastTT = bag;

                bag = new ShuffleBag(Prng);
                // One instance serves both EastCT and WestCT, as the Id records, so both
                // center-top slots draw Circle 4s from a single bag.
                bag.Id = "EastCTWestCT";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 8);
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                ShuffleBagEastCT = bag;
                ShuffleBagWestCT = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "EastCB";
                // EastCB and WestBB both start with PiCherry, while EastBB and WestCB both start
                // with a Circle 4, so each lower east slot matches the opposite-row west slot
                // rather than the same row.
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiCherry }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiCherry }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagEastCB = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "EastBB";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiCherry }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiCherry }, 1);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagEastBB = bag;

                bag = new ShuffleBag(Prng);
                // SouthRR, SouthCR and SouthCL share this PiCherry bag, leaving SouthLL as the
                // only south slot with its own bag, of OmegaBlack.
                bag.Id = "SouthExceptLL";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiCherry }, 6);
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                ShuffleBagSouthRR = bag;
                ShuffleBagSouthCR = bag;
                ShuffleBagSouthCL = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "SouthLL";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaBlack }, 4);
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                ShuffleBagSouthLL = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "WestBB";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiCherry }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiCherry }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagWestBB = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "WestCB";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiCherry }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiCherry }, 1);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagWestCB = bag;

                bag = new ShuffleBag(Prng);
                bag.Id = "WestTT";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 13 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1);
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 13 }, 1);
                bag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(bag);
                ShuffleBagWestTT = bag;

                return this;
            }
        }

        /// <summary>
        /// Every bag is a single token added with the argument 8 and set to AutoRefill; seven bags
        /// cover the board, with whole-side bags for East and West and shared bags for pairs of
        /// slots.
        /// </summary>
        public class LevelC5L12 : BaseLevel
        {
            public LevelC5L12(int number)
                : base(number)
            {
            }

            public LevelC5L12(LevelMetadata metadata)
                : base(metadata)
            {
            }

            protected override Level Build()
            {
                Log.Debug(string.Format("Braletix.LevelC5L12.Build()"));

                base.Build();

                ShuffleBags = new List<ShuffleBag>();

                ShuffleBag bag = new ShuffleBag(Prng);
                bag.Id = "NorthLL";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 1}, 8);
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                ShuffleBagNorthLL = bag;

                bag = new ShuffleBag(Prng);
                // NorthCL and NorthCR share one PiCherry bag, mirrored on the south side by
                // SouthCR and SouthCL sharing an OmegaWhite bag.
                bag.Id = "NorthCenter";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiCherry }, 8);
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                ShuffleBagNorthCL = bag;
                ShuffleBagNorthCR = bag;

                bag = new ShuffleBag(Prng);
                // This instance spans two sides, NorthRR and SouthRR, so both RR slots draw Circle
                // 14s from one bag.
                bag.Id = "NorthRRandSouthRR";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 14 }, 8);
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                ShuffleBagNorthRR = bag;
                ShuffleBagSouthRR = bag;

                bag = new ShuffleBag(Prng);
                // East and West are set as whole sides, with Circle 10 and Circle 5, while north
                // and south are wired slot by slot.
                bag.Id = "East";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 10 }, 8);
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                ShuffleBagEast = bag;
                
                bag = new ShuffleBag(Prng);
                bag.Id = "SouthCenter";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaWhite }, 8);
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                ShuffleBagSouthCR = bag;
                ShuffleBagSouthCL = bag;

                bag = new ShuffleBag(Prng);
                // SouthLL gets PiBlueberry, the only use of that flavor in this level, opposite
                // NorthLL's Circle 1s.
                bag.Id = "SouthLL";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.PiBlueberry }, 8);
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                ShuffleBagSouthLL = bag;
                
                bag = new ShuffleBag(Prng);
                bag.Id = "West";
                bag.Add(new TokenSerializer() { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 5 }, 8);
                bag.mode = ShuffleBagMode.AutoRefill;
                ShuffleBags.Add(bag);
                ShuffleBagWest = bag;

                return this;
            }
        }

        /// <summary>
        /// Puts one OmegaBlack bag on the eight end slots, LL, RR, TT and BB of each side, and
        /// gives each of the eight center slots its own bag built from the same four-entry Proto
        /// sequence.
        /// </summary>
        public class LevelC5L2 : BaseLevel
        {
            public LevelC5L2(int number)
                : base(number)
            {
            }

            public LevelC5L2(LevelMetadata metadata)
                : base(metadata)
            {
            }

            protected override Level Build()
            {
                Log.Debug(string.Format("Braletix.LevelC5L2.Build()"));

                base.Build();

                ShuffleBags = new List<ShuffleBag>();

                ShuffleBag omegabb = new ShuffleBag(Prng);
                omegabb.Id = "OmegaBlack";
                // The shared bag gets one OmegaBlack Proto with the argument 16 and never sets
                // mode, so it keeps ShuffleBag's constructor default; it goes into ShuffleBags
                // once despite serving eight slots.
                omegabb.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = TokenFlavor.OmegaBlack }, 16);
                ShuffleBags.Add(omegabb);

                // All eight assignments reference one instance, so any state it keeps between
                // draws is shared by every end slot on all four sides.
                ShuffleBagNorthLL = omegabb;
                ShuffleBagNorthRR = omegabb;
                ShuffleBagEastTT = omegabb;
                ShuffleBagEastBB = omegabb;
                ShuffleBagSouthLL = omegabb;
                ShuffleBagSouthRR = omegabb;
                ShuffleBagWestTT = omegabb;
                ShuffleBagWestBB = omegabb;

                ShuffleBag sequenceBag = new ShuffleBag(Prng);
                sequenceBag.Id = "Bag1";
                // sequenceShapes lists OmegaBlack twice, so each center bag receives OmegaBlack in
                // two of its four Add calls; all eight loops read this list and none changes it.
                List<TokenFlavor> sequenceShapes = new List<TokenFlavor> { TokenFlavor.OmegaBlack, TokenFlavor.PiCherry, TokenFlavor.OmegaBlack, TokenFlavor.PiBlueberry };
                // The loop bound 4 is a literal matching sequenceShapes' length; a fifth shape in
                // the list would be ignored unless every loop's bound changes with it.
                for(int i = 0; i < 4; i++)
                {
                    sequenceBag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = sequenceShapes[i] }, 2);
                }
                sequenceBag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(sequenceBag);
                ShuffleBagNorthCL = sequenceBag;

                // sequenceBag is reassigned to a new instance for each center slot, Bag1 through
                // Bag8 in the order NorthCL, NorthCR, EastCT, EastCB, SouthCL, SouthCR, WestCT,
                // WestCB, so identical contents never mean shared state.
                sequenceBag = new ShuffleBag(Prng);
                sequenceBag.Id = "Bag2";
                for (int i = 0; i < 4; i++)
                {
                    sequenceBag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = sequenceShapes[i] }, 2);
                }
                sequenceBag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(sequenceBag);
                ShuffleBagNorthCR = sequenceBag;

                sequenceBag = new ShuffleBag(Prng);
                sequenceBag.Id = "Bag3";
                for (int i = 0; i < 4; i++)
                {
                    sequenceBag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = sequenceShapes[i] }, 2);
                }
                sequenceBag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(sequenceBag);
                ShuffleBagEastCT = sequenceBag;

                sequenceBag = new ShuffleBag(Prng);
                sequenceBag.Id = "Bag4";
                for (int i = 0; i < 4; i++)
                {
                    sequenceBag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = sequenceShapes[i] }, 2);
                }
                sequenceBag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(sequenceBag);
                ShuffleBagEastCB = sequenceBag;

                sequenceBag = new ShuffleBag(Prng);
                sequenceBag.Id = "Bag5";
                for (int i = 0; i < 4; i++)
                {
                    sequenceBag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = sequenceShapes[i] }, 2);
                }
                sequenceBag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(sequenceBag);
                ShuffleBagSouthCL = sequenceBag;

                sequenceBag = new ShuffleBag(Prng);
                sequenceBag.Id = "Bag6";
                for (int i = 0; i < 4; i++)
                {
                    sequenceBag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = sequenceShapes[i] }, 2);
                }
                sequenceBag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(sequenceBag);
                ShuffleBagSouthCR = sequenceBag;

                sequenceBag = new ShuffleBag(Prng);
                sequenceBag.Id = "Bag7";
                for (int i = 0; i < 4; i++)
                {
                    sequenceBag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = sequenceShapes[i] }, 2);
                }
                sequenceBag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(sequenceBag);
                ShuffleBagWestCT = sequenceBag;

                sequenceBag = new ShuffleBag(Prng);
                sequenceBag.Id = "Bag8";
                for (int i = 0; i < 4; i++)
                {
                    sequenceBag.Add(new TokenSerializer() { Kind = TokenKind.Proto, Flavor = sequenceShapes[i] }, 2);
                }
                sequenceBag.mode = ShuffleBagMode.SequenceRepeat;
                ShuffleBags.Add(sequenceBag);
                ShuffleBagWestCB = sequenceBag;

                // Returns the level with nine bags in ShuffleBags: the shared OmegaBlack bag
                // first, then Bag1 to Bag8.
                return this;
            }
        }
    }
}
