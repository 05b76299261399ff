/*
 * Builds a level in which each of the sixteen directional spawn properties gets a bag from
 * ShuffleBagSequence over a twelve-number list that holds 9 to 14 twice each. Each list is used by
 * one West/North or East/South pair, but ShuffleBagSequence is called once per property, and each
 * result is named after its property, added to ShuffleBags and then assigned. The four West/North
 * lists are rotations of a run that counts down from 14 to 9; the four East/South lists are
 * rotations of a run that counts up from 9 to 14.
 */
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L2 : BaseLevel
    {
        public LevelC4L2(int number):base(number)
        {
        }
        public LevelC4L2(LevelMetadata metadata):base(metadata)
        {
        }
        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC4L2.Build()"));
            base.Build ();

            ShuffleBags = new List<ShuffleBag> ();

            // Each number appears twice in a row, so this sequence goes 9,9 then wraps to 14,14
            // and steps down one number every two tokens to 10,10.
            var list = new List<int>{9,9,14,14,13,13,12,12,11,11,10,10};
            // The same list is passed for WestCB and NorthCR, but each property gets the result of
            // its own call.
            var bag = ShuffleBagSequence (list, "WestCB");
            this.ShuffleBags.Add (bag);
            ShuffleBagWestCB = bag;
            bag = ShuffleBagSequence (list, "NorthCR");
            this.ShuffleBags.Add (bag);
            ShuffleBagNorthCR = bag;

            // This is the previous list rotated one place right: the final 10 moves to the front,
            // so this pair starts at 10 where CB/CR starts at 9.
            list = new List<int>{10,9,9,14,14,13,13,12,12,11,11,10};
            bag = ShuffleBagSequence (list, "WestBB");
            this.ShuffleBags.Add (bag);
            ShuffleBagWestBB = bag;
            bag = ShuffleBagSequence (list, "NorthRR");
            this.ShuffleBags.Add (bag);
            ShuffleBagNorthRR = bag;

            list = new List<int>{9,14,14,13,13,12,12,11,11,10,10,9};
            bag = ShuffleBagSequence (list, "WestCT");
            this.ShuffleBags.Add (bag);
            ShuffleBagWestCT = bag;
            bag = ShuffleBagSequence (list, "NorthCL");
            this.ShuffleBags.Add (bag);
            ShuffleBagNorthCL = bag;

            // Like the other bags, the NorthLL bag built from this list is added to
            // ShuffleBags.
            list = new List<int>{14,14,13,13,12,12,11,11,10,10,9,9};
            bag = ShuffleBagSequence (list, "WestTT");
            this.ShuffleBags.Add (bag);
            ShuffleBagWestTT = bag;
            bag = ShuffleBagSequence (list, "NorthLL");
            this.ShuffleBags.Add (bag);
            ShuffleBagNorthLL = bag;

            // The East/South lists run upward: here 13,13 then 14,14, wrapping to 9,9 and rising
            // to 12,12.
            list = new List<int>{13,13,14,14,9,9,10,10,11,11,12,12};
            bag = ShuffleBagSequence (list, "EastTT");
            this.ShuffleBags.Add (bag);
            ShuffleBagEastTT = bag;
            bag = ShuffleBagSequence (list, "SouthLL");
            this.ShuffleBags.Add (bag);
            ShuffleBagSouthLL = bag;

            list = new List<int>{13,14,14,9,9,10,10,11,11,12,12,13};
            bag = ShuffleBagSequence (list, "EastCT");
            this.ShuffleBags.Add (bag);
            ShuffleBagEastCT = bag;
            bag = ShuffleBagSequence (list, "SouthCL");
            this.ShuffleBags.Add (bag);
            ShuffleBagSouthCL = bag;

            list = new List<int>{14,14,9,9,10,10,11,11,12,12,13,13};
            bag = ShuffleBagSequence (list, "EastCB");
            this.ShuffleBags.Add (bag);
            ShuffleBagEastCB = bag;
            bag = ShuffleBagSequence (list, "SouthCR");
            this.ShuffleBags.Add (bag);
            ShuffleBagSouthCR = bag;

            list = new List<int>{14,9,9,10,10,11,11,12,12,13,13,14};
            bag = ShuffleBagSequence (list, "EastBB");
            this.ShuffleBags.Add (bag);
            ShuffleBagEastBB = bag;
            bag = ShuffleBagSequence (list, "SouthRR");
            this.ShuffleBags.Add (bag);
            ShuffleBagSouthRR = bag;
            // Returns the level with all sixteen directional bags assigned.
            return this;
        }
    }
}
