/*
 * Defines two levels whose Build runs the base setup, then creates one shuffle bag from the
 * level's Prng holding a single token entry and switches it to auto-refill mode. That same bag
 * object is handed to every spawn point, so all points share one bag. The two classes differ only
 * in the token: a circle particle numbered 9, or a void token with no flavor and number 0.
 */
using System;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using BRIREVAN.Events;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Tokens;
using BRIREVAN.Random;
using Semver;

namespace BRIREVAN.Levels.Braletix
{
    // Fifth chapter, 3rd level: Unlimited amount of a single circle particle token.
    public class LevelC5L3 : BaseLevel
    {
        public LevelC5L3(int number) : base(number)
        {
        }

        public LevelC5L3(LevelMetadata metadata) : base(metadata)
        {
        }

        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC5L3.Build()"));
            // Called first, because the steps below use the inherited Prng and SpawnPoints.
            base.Build();

            ShuffleBag = new ShuffleBag(Prng, null);
            ShuffleBag.Add(new TokenSerializer()
            {
                Kind = TokenKind.Particle,
                Flavor = TokenFlavor.Circle,
                Number = 9
            }, 1);
            ShuffleBag.mode = ShuffleBagMode.AutoRefill;

            foreach (ISpawnPoint spawnPoint in SpawnPoints)
            {
                // Each spawn point gets a reference to the same bag, not its own copy.
                spawnPoint.ShuffleBag = ShuffleBag;
            }

            return this;
        }
    }

    // Fifth chapter, 4th level: Unlimited amount of a single void token.
    public class LevelC5L4 : BaseLevel
    {
        public LevelC5L4(int number) : base(number)
        {
        }

        public LevelC5L4(LevelMetadata metadata) : base(metadata)
        {
        }

        protected override Level Build()
        {
            Log.Debug(string.Format("Braletix.LevelC5L4.Build()"));
            base.Build();

            ShuffleBag = new ShuffleBag(Prng, null);
            ShuffleBag.Add(new TokenSerializer()
            {
                Kind = TokenKind.Void,
                Flavor = TokenFlavor.None,
                Number = 0
            }, 1);
            // Same setup as LevelC5L3; only the token fields differ.
            ShuffleBag.mode = ShuffleBagMode.AutoRefill;

            foreach (ISpawnPoint spawnPoint in SpawnPoints)
            {
                spawnPoint.ShuffleBag = ShuffleBag;
            }

            return this;
        }
    }
}
