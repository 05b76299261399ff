/*
 * Builds a single bag and shares it with every spawn point; it lives in the ShuffleBag property,
 * not in a ShuffleBags list. It holds Circle 3 to 7 once each, two Square 11s and nine Triangle
 * 9s, 16 tokens in all, so more than half of them are Triangle 9s.
 */
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Random;
using BRIREVAN.Tokens;
using UnityEngine;

namespace BRIREVAN.Levels.Braletix
{
    public class LevelC4L6 : BaseLevel
    {
        public LevelC4L6(int number):base(number)
        {
        }
        public LevelC4L6(LevelMetadata metadata):base(metadata)
        {
        }
        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC4L6.Build()"));
            base.Build ();

            // Created after base.Build, so it replaces whatever the ShuffleBag property held
            // before.
            this.ShuffleBag = new ShuffleBag (Prng);

            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 3 }, 1); 
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 4 }, 1); 
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 5 }, 1); 
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 6 }, 1); 
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 7 }, 1); 
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 11 }, 2); 
            // Nine of the 16 tokens are this one, so a Triangle 9 is the most common token in the
            // bag.
            this.ShuffleBag.Add (new TokenSerializer { Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 9 }, 9); 

            //each spawn point gets the same bag
            foreach (var spawn in this.SpawnPoints) 
            {
                // Only the reference is assigned, so every spawn point draws from this one bag
                // object.
                spawn.ShuffleBag = this.ShuffleBag;
            }
            return this;
        }
    }
}
