/*
 * Builds a level in which the eight South and East spawn properties each get their own bag holding
 * one token for each number from 1 to 6, added in order. The four North/West pairs share bags:
 * each pair points at one bag of four tokens that all carry the same number, 1, 2, 3 or 4. Build
 * first runs base.Build and then replaces ShuffleBags with a new list, so every bag made here is
 * registered there as well as assigned to a spawn property. In the first loop one flavor draw is
 * made per number and reused for all eight bags, so within one build the eight sequences share the
 * same flavor at the same position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L15 : BaseLevel
    {
        public LevelC4L15(int number):base(number)
        {
        }
        public LevelC4L15(LevelMetadata metadata):base(metadata)
        {
        }
        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC4L15.Build()"));
            // base.Build runs before any bag is made, and ShuffleBags is reassigned right after
            // it, so any list present before this point is replaced rather than extended.
            base.Build ();

            ShuffleBags = new List<ShuffleBag> ();

            // Every bag takes the level's Prng, the same generator that supplies the flavor
            // indexes below.
            var bag1 = new ShuffleBag (Prng);
            bag1.Id = "Bag1";
            this.ShuffleBags.Add (bag1);

            var bag2 = new ShuffleBag (Prng);
            bag2.Id = "Bag2";
            this.ShuffleBags.Add (bag2);

            var bag3 = new ShuffleBag (Prng);
            bag3.Id = "Bag3";
            this.ShuffleBags.Add (bag3);

            var bag4 = new ShuffleBag (Prng);
            bag4.Id = "Bag4";
            this.ShuffleBags.Add (bag4);

            var bag5 = new ShuffleBag (Prng);
            bag5.Id = "Bag5";
            this.ShuffleBags.Add (bag5);

            var bag6 = new ShuffleBag (Prng);
            bag6.Id = "Bag6";
            this.ShuffleBags.Add (bag6);

            var bag7 = new ShuffleBag (Prng);
            bag7.Id = "Bag7";
            this.ShuffleBags.Add (bag7);

            var bag8 = new ShuffleBag (Prng);
            bag8.Id = "Bag8";
            this.ShuffleBags.Add (bag8);

            // roundnumber gives the token numbers in add order, and flavor is indexed by a value
            // from Prng.Random(0, 2) cast to int.
            var flavor = new List<TokenFlavor>(){ TokenFlavor.Circle, TokenFlavor.Square, TokenFlavor.Triangle };
            var roundnumber = new List<int>{ 1, 2, 3, 4, 5, 6 };
            for (int k = 0; k < roundnumber.Count (); k++) 
            {
                // i is drawn once per k, before the eight Add calls, so for k = 0 (Number 1) all
                // eight bags get the same flavor; the next draw sets the flavor for Number 2, and
                // so on, for six draws in all.
                var i = (int)Prng.Random (0, 2);
                // One token is added per number, so after the loop each of these bags holds six
                // tokens numbered 1 to 6 in add order.
                bag1.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1);
                bag2.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1); 
                bag3.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1);
                bag4.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1); 
                bag5.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1);
                bag6.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1); 
                bag7.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1);
                bag8.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1); 
            }
      
            // All eight filled bags get the same mode; the four shared bags built below are given
            // no mode, so they keep whatever mode a new ShuffleBag starts with.
            bag1.mode = ShuffleBagMode.SequenceRepeat;
            bag2.mode = ShuffleBagMode.SequenceRepeat;
            bag3.mode = ShuffleBagMode.SequenceRepeat;
            bag4.mode = ShuffleBagMode.SequenceRepeat;
            bag5.mode = ShuffleBagMode.SequenceRepeat;
            bag6.mode = ShuffleBagMode.SequenceRepeat;
            bag7.mode = ShuffleBagMode.SequenceRepeat;
            bag8.mode = ShuffleBagMode.SequenceRepeat;

            //South, East spawn points	
            ShuffleBagSouthLL = bag1;
            // Each South or East property gets its own bag object, so draws at one of these spawn
            // points do not advance another's bag.
            ShuffleBagEastTT = bag2;
            ShuffleBagSouthCL = bag3;
            ShuffleBagEastCT = bag4;
            ShuffleBagSouthCR = bag5;
            ShuffleBagEastCB = bag6;
            ShuffleBagSouthRR = bag7;
            ShuffleBagEastBB = bag8;

            // roundnumber is reused as four equal numbers, so the loop below adds four tokens that
            // are all numbered 1.
            roundnumber = new List<int>{ 1, 1, 1, 1 };
            var bag_LLTT = new ShuffleBag (Prng);
            bag_LLTT.Id = "LLTT";
            this.ShuffleBags.Add (bag_LLTT);
            for (int k = 0; k < roundnumber.Count (); k++) 
            {
                // Unlike the first loop, a new flavor is drawn for each token, so the four 1s in
                // this bag can mix flavors.
                var i = (int)Prng.Random (0, 2);
                bag_LLTT.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1); 
            }
            //Not include number 0 because player can start on this tile
            ShuffleBagNorthLL = bag_LLTT;
            // WestTT gets the same object as NorthLL, so draws at either spawn point advance one
            // shared bag.
            ShuffleBagWestTT = bag_LLTT;

            // Same pattern with four 2s for the CL/CT pair; the blocks that follow repeat it with
            // four 3s for CR/CB and four 4s for RR/BB.
            roundnumber = new List<int>{ 2, 2, 2, 2 };
            var bag_CLCT = new ShuffleBag (Prng);
            bag_CLCT.Id = "CLCT";
            this.ShuffleBags.Add (bag_CLCT);
            for (int k = 0; k < roundnumber.Count (); k++) 
            {
                var i = (int)Prng.Random (0, 2);
                bag_CLCT.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1); 
            }

            ShuffleBagNorthCL = bag_CLCT;
            ShuffleBagWestCT = bag_CLCT;

            roundnumber = new List<int>{ 3, 3, 3, 3 };
            var bag_CRCB = new ShuffleBag (Prng);
            bag_CRCB.Id = "CRCB";
            this.ShuffleBags.Add (bag_CRCB);
            for (int k = 0; k < roundnumber.Count (); k++) 
            {
                var i = (int)Prng.Random (0, 2);
                bag_CRCB.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1); 
            }

            ShuffleBagNorthCR = bag_CRCB;
            ShuffleBagWestCB = bag_CRCB;

            roundnumber = new List<int>{ 4, 4, 4, 4 };
            var bag_RRBB = new ShuffleBag (Prng);
            bag_RRBB.Id = "RRBB";
            this.ShuffleBags.Add (bag_RRBB);
            for (int k = 0; k < roundnumber.Count (); k++) 
            {
                var i = (int)Prng.Random (0, 2);
                bag_RRBB.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = roundnumber[k] }, 1); 
            }
            //Not include number 0 because player can start on this tile
            ShuffleBagNorthRR = bag_RRBB;
            ShuffleBagWestBB = bag_RRBB;
            // Returns the level itself, now with all sixteen spawn properties assigned.
            return this;
        }
    }
}
