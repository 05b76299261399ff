/*
 * Fills one auto-refilling shuffle bag with equal numbers of circle stones numbered 0 and triangle
 * stones numbered 1, then hands that bag to every spawn point.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Core {
	public class RandomLevel : Level {

		public RandomLevel (int number) : base(number) {}
		public RandomLevel (LevelMetadata metadata) : base(metadata) {}

		protected override void Initialize() {
			Log.Debug("Core.Level.Initialize()");
			base.Initialize ();
			// Set after base.Initialize so this value replaces whatever the base assigned.
			MagicSquaresPerLevel = 1;
		}

		protected override Level Build() {
			Log.Debug ("Core.RandomLevel.Build()");
			base.Build();
			BRIREVAN.Random.ShuffleBag seq = new BRIREVAN.Random.ShuffleBag(Prng);

			// Each of the 64 passes adds one of each stone, giving 128 tokens split evenly.
			for (int i = 1; i <= 64; ++i) {
				seq.Add(
					new TokenSerializer {
						Kind = TokenKind.Stone, Flavor = TokenFlavor.Circle, Number = 0
					}, 
					1);
				seq.Add(
					new TokenSerializer {
						Kind = TokenKind.Stone, Flavor = TokenFlavor.Triangle, Number = 1
					}, 
					1);				
			}
			 
			seq.mode = ShuffleBagMode.AutoRefill;

			foreach (BRIREVAN.Random.ISpawnPoint spawnPoint in SpawnPoints) {
				spawnPoint.ShuffleBag = seq;
			}

			return this;
		}
	}
}
