/*
 * Builds one bag that is shared by every spawn point. Its main contents are 16 Void tokens and 16
 * Triangle Proto 18s. Through AddReserve it also gets 14 numbered Particles and five Proto tokens.
 * The mode SequenceThenAuto is set only after both the main and the reserve tokens are in, and the
 * bag object is then handed to each spawn point.
 */
using System;
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L9 : BaseLevel
    {
        public LevelC4L9(int number):base(number)
        {
        }
        public LevelC4L9(LevelMetadata metadata):base(metadata)
        {
        }
        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC4L9.Build()"));
            base.Build ();

            this.ShuffleBag = new ShuffleBag (Prng);

            // k only counts rounds: each of the 16 passes adds one Void token (Number 0, flavor
            // None) and one Proto 18, so the two kinds alternate in add order and the bag holds 32
            // tokens.
            for (int k = 1; k <= 16; k++) 
            {
                //void untile
                this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Void, Flavor = TokenFlavor.None, Number = 0 }, 1); 
                this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Triangle, Number = 18 }, 1); 
            }

            var flavor = new List<TokenFlavor>(){ TokenFlavor.Circle, TokenFlavor.Square, TokenFlavor.Triangle };
            for (int k = 1; k <= 14; k++) 
            {
                // A new flavor index is drawn for each token, so the reserve Particles numbered 1
                // to 14 can carry a different mix of flavors in each build.
                var i = (int)Prng.Random (0, 2);
                this.ShuffleBag.AddReserve (new TokenSerializer { Kind = TokenKind.Particle, Flavor = flavor [i], Number = k }, 1); 
            }

            // Protos 16 to 18 follow the Circle/Square/Triangle pairing; 19 and 20 are both Circle
            // and are the only tokens in these levels that set a Charge, Positive for 19 and
            // Negative for 20.
            this.ShuffleBag.AddReserve (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Circle, Number = 16 }, 1); 
            this.ShuffleBag.AddReserve (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Square, Number = 17 }, 1); 
            this.ShuffleBag.AddReserve (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Triangle, Number = 18 }, 1); 
            this.ShuffleBag.AddReserve (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Circle, Number = 20, Charge = TokenCharge.Negative }, 1); 
            this.ShuffleBag.AddReserve (new TokenSerializer { Kind = TokenKind.Proto, Flavor = TokenFlavor.Circle, Number = 19, Charge = TokenCharge.Positive }, 1); 

            // The mode is set after every Add and AddReserve call, once both token sets are
            // filled.
            this.ShuffleBag.mode = ShuffleBagMode.SequenceThenAuto;

            //each spawn point gets the same bag
            foreach (var spawn in this.SpawnPoints) 
            {
                // Only the reference is assigned, so every spawn point draws from the same bag and
                // the same reserve.
                spawn.ShuffleBag = this.ShuffleBag;
            }
            return this;
        }
    }
}
