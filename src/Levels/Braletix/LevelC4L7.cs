/*
 * Builds a single bag, fills it with Particle tokens, and gives that same bag object to every
 * spawn point. It holds 5s and 10s, two of each per flavor, plus one token of each flavor for
 * every number from 6 to 9, 24 tokens in all.
 */
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L7 : BaseLevel
    {
        public LevelC4L7(int number):base(number)
        {
        }
        public LevelC4L7(LevelMetadata metadata):base(metadata)
        {
        }
        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC4L7.Build()"));
            base.Build ();

            this.ShuffleBag = new ShuffleBag (Prng);

            // Six Adds of two tokens each put in 12 tokens, all numbered 5 or 10, spread evenly
            // over the three flavors.
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 5 }, 2); 
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 10 }, 2); 
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 5 }, 2); 
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 10 }, 2); 
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 5 }, 2); 
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 10 }, 2); 

            // k takes the values 6, 7, 8 and 9 inclusive, and each pass adds three tokens, giving
            // 12 more; each number from 6 to 9 ends up three times, once per flavor.
            for (int k = 6; k <= 9; k++) 
            {
                this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = k }, 1); 
                this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = k }, 1); 
                this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = k }, 1); 
            }

            //each spawn point gets the same bag
            foreach (var spawn in this.SpawnPoints) 
            {
                // Only the reference is assigned, so any draw at one spawn point takes from the
                // bag that all the other spawn points use.
                spawn.ShuffleBag = this.ShuffleBag;
            }
            return this;
        }
    }
}
