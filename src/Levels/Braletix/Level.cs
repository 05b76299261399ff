using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using BRIREVAN.Tokens;

namespace BRIREVAN.Levels.Braletix {
	/// <summary>
	/// Base class of the Braletix levels
	/// </summary>
	public abstract class BaseLevel : Level {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.BaseLevel"/> class.
		/// </summary>
		/// <param name="number">Level Number</param>
		public BaseLevel (int number) : base(number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.BaseLevel"/> class.
		/// </summary>
		/// <param name="metadata">LevelMetadata</param>
		public BaseLevel (LevelMetadata metadata) : base(metadata) {}

		protected override void Initialize() {
			Log.Verbose ("Braletix.Level.Initialize()");
			base.Initialize ();
			MagicSquaresPerLevel = 1;
		}

		/// <summary>
		/// Makes a repeating sequence of particles with the given numbers,
		/// each with a randomly chosen flavor
		/// </summary>
		/// <returns>The sequence</returns>
		/// <param name="sequence">Particle numbers in order</param>
		/// <param name="id">Sequence id</param>
		protected BRIREVAN.Random.ShuffleBag ShuffleBagSequence(List<int> sequence, string id) {
			// The bag draws from the level's shared Prng, so flavors chosen here and later draws
			// both advance the same generator.
			BRIREVAN.Random.ShuffleBag seq = new BRIREVAN.Random.ShuffleBag(Prng);
			seq.Id = id;
			List<TokenFlavor> flavors = new List<TokenFlavor> {
				TokenFlavor.Circle,
				TokenFlavor.Square,
				TokenFlavor.Triangle
			};
			// One token is added per entry in sequence, so an empty list yields an empty bag;
			// duplicate numbers each get their own token.
			for (int i = 0; i < sequence.Count(); ++i) {
				// The upper bound 2 is passed as given; a maintainer adding a flavor or relying on
				// Triangle being reachable must check whether Prng.Random treats its upper bound
				// as inclusive.
				int flavorIndex = (int)Prng.Random(0L, 2L);
				seq.Add(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = flavors[flavorIndex], Number = sequence[i]
					}, 
					1);
			}
			// SequenceRepeat mode hands out the tokens in the order added and repeats, unlike
			// AutoRefill, so the list order here is the play order.
			seq.mode = ShuffleBagMode.SequenceRepeat;
			return seq;
		}
	}

	/// <summary>
	/// Level C1L1
	/// </summary>
	public class LevelC1L1 : BaseLevel {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC1L1"/> class.
		/// </summary>
		/// <param name="number">Level Number</param>
		public LevelC1L1 (int number) : base(number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC1L1"/> class.
		/// </summary>
		/// <param name="metadata">LevelMetadata</param>
		public LevelC1L1 (LevelMetadata metadata) : base(metadata) {}

		/// <summary>
		/// Builds the level by making a single sequence with both particles
		/// and assigning it to all the spawn points
		/// </summary>
		/// <returns>The level</returns>
		protected override Level Build() {
			Log.Debug ("Braletix.LevelC1L1.Build()");
			base.Build();
			// The bag is stored in the level's ShuffleBag field as well as on each spawn point, so
			// later code can reach it through the level.
			ShuffleBag = new BRIREVAN.Random.ShuffleBag(Prng);
			// Two circle particles, 5 and 1, at equal weight: each draw is a 5 or a 1 with even
			// odds.
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 5
				}, 
				1);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 1
				}, 
				1);
			ShuffleBag.mode = ShuffleBagMode.AutoRefill;

			foreach (BRIREVAN.Random.ISpawnPoint spawnPoint in SpawnPoints) {
				spawnPoint.ShuffleBag = ShuffleBag;
			}

			return this;
		}
	}

	/// <summary>
	/// Level C1 L2
	/// </summary>
	public class LevelC1L2 : BaseLevel {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC1L2"/> class.
		/// </summary>
		/// <param name="number">Number.</param>
		public LevelC1L2 (int number) : base(number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC1L2"/> class.
		/// </summary>
		/// <param name="metadata">Metadata.</param>
		public LevelC1L2 (LevelMetadata metadata) : base(metadata) {}

		/// <summary>
		/// Builds the level by making and assigning to the correct spawn points
		/// there are three sequences:
		/// 1) "Circle5": circle.5
		/// 2) "All5": circle.5 + square.5 + triangle.5 + circle.1 + circle.1
		/// 3) "CherryPi": Proto (Cherry)
		/// </summary>
		/// <returns>The level</returns>
		protected override Level Build() {
			Log.Debug ("Braletix.LevelC1L2.Build()");
			base.Build();
			// The bags are kept in ShuffleBags and also wired to the compass-side fields; no mode
			// is set, so each bag keeps whatever mode the ShuffleBag constructor gives it.
			ShuffleBags = new List<BRIREVAN.Random.ShuffleBag> ();
			BRIREVAN.Random.ShuffleBag seq = new BRIREVAN.Random.ShuffleBag(Prng);
			seq.Id = "Circle5";
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 5
				}, 
				1);
			ShuffleBags.Add (seq);
			// East and West share this one bag object, so draws on either side deplete the same
			// pool.
			ShuffleBagEast = seq;
			ShuffleBagWest = seq;
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "All5";
			// Weights here are 8 for circle 5 against 1 each for the other four entries, so circle
			// 5 makes up 8 of every 12 tokens.
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 5
				}, 
				8);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 5
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 5
				}, 
				1);
			// Circle 1 is added twice at weight 1, which gives it weight 2 in total, the same as
			// adding it once with weight 2.
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 1
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 1
				}, 
				1);
			ShuffleBags.Add (seq);
			ShuffleBagNorth = seq;
			seq = new BRIREVAN.Random.ShuffleBag(Prng);
			seq.Id = "CherryPi";
			// A single proto entry means the south side only ever yields this token.
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Proto, 
					Flavor = TokenFlavor.Circle, 
					Number = 16 // Cherry
				}, 
				1);
			ShuffleBags.Add (seq);
			ShuffleBagSouth = seq;
			return this;
		}
	}

	/// <summary>
	/// Level C1 L3
	/// </summary>
	public class LevelC1L3 : BaseLevel {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC1L3"/> class.
		/// </summary>
		/// <param name="number">Number.</param>
		public LevelC1L3 (int number) : base(number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC1L3"/> class.
		/// </summary>
		/// <param name="metadata">Metadata.</param>
		public LevelC1L3 (LevelMetadata metadata) : base(metadata) {}

		/// <summary>
		/// Builds the level as a sequence of all possible particles (1-14)
		/// and assigns it to each spawn point
		/// </summary>
		/// <returns>The level</returns>
		protected override Level Build() {
			Log.Debug ("Braletix.LevelC1L3.Build()");
			base.Build();
			ShuffleBag = new BRIREVAN.Random.ShuffleBag(Prng);
			// Numbers 1 to 14 in all three flavors give 42 entries at weight 1, each equally
			// likely.
			for (int i = 1; i <= 14; ++i) {
				ShuffleBag.Add(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = i
					}, 
					1);
				ShuffleBag.Add(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = i
					}, 
					1);
				ShuffleBag.Add(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = i
					}, 
					1);
			}
			ShuffleBag.mode = ShuffleBagMode.AutoRefill;
			foreach (BRIREVAN.Random.ISpawnPoint spawnPoint in SpawnPoints) {
				spawnPoint.ShuffleBag = ShuffleBag;
			}
			return this;
		}
	}

	/// <summary>
	/// Level C1 L4
	/// </summary>
	public class LevelC1L4 : BaseLevel {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC1L4"/> class.
		/// </summary>
		/// <param name="number">Number.</param>
		public LevelC1L4 (int number) : base(number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC1L4"/> class.
		/// </summary>
		/// <param name="metadata">Metadata.</param>
		public LevelC1L4 (LevelMetadata metadata) : base(metadata) {}

		/// <summary>
		/// Builds the level by building a maestro sequence (All 7s * 5, the other numbers 1-14 in reserve)
		/// and assigning it to each spawn point
		/// </summary>
		/// <returns>The level</returns>
		protected override Level Build() {
			Log.Debug ("Braletix.LevelC1L4.Build()");
			base.Build();
			ShuffleBag = new BRIREVAN.Random.ShuffleBag(Prng);
			// Five passes give 15 sevens, five of each flavor, in the main bag.
			for (int i = 1; i <= 5; ++i) {
				ShuffleBag.Add(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = 7
					}, 
					1);
				ShuffleBag.Add(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = 7
					}, 
					1);
				ShuffleBag.Add(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = 7
					}, 
					1);
			}
			// The reserve skips 7 on purpose: 1–6 and 8–14 in all three flavors give 39 reserve
			// entries, so the sevens above are not duplicated there.
			for (int i = 1; i <= 6; ++i) {
				ShuffleBag.AddReserve(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = i
					}, 
					1);
				ShuffleBag.AddReserve(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = i
					}, 
					1);
				ShuffleBag.AddReserve(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = i
					}, 
					1);
			}
			for (int i = 8; i <= 14; ++i) {
				ShuffleBag.AddReserve(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Circle, Number = i
					}, 
					1);
				ShuffleBag.AddReserve(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Square, Number = i
					}, 
					1);
				ShuffleBag.AddReserve(
					new TokenSerializer {
						Kind = TokenKind.Particle, Flavor = TokenFlavor.Triangle, Number = i
					}, 
					1);
			}
			// SequenceThenAuto serves the main sevens first and then falls back to automatic
			// refills, so the 15 sevens come before the reserve numbers.
			ShuffleBag.mode = ShuffleBagMode.SequenceThenAuto;
			foreach (BRIREVAN.Random.ISpawnPoint spawnPoint in SpawnPoints) {
				spawnPoint.ShuffleBag = ShuffleBag;
			}
			return this;
		}
	}

	/// <summary>
	/// Level C1 L5
	/// </summary>
	public class LevelC1L5 : BaseLevel {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC1L5"/> class.
		/// </summary>
		/// <param name="number">Number.</param>
		public LevelC1L5 (int number) : base(number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC1L5"/> class.
		/// </summary>
		/// <param name="metadata">Metadata.</param>
		public LevelC1L5 (LevelMetadata metadata) : base(metadata) {}

		/// <summary>
		/// Builds the level by building a sequence containing all 7s and 8s and the proto's with double the frequency and 
		/// assigning it to each spawn point.
		/// </summary>
		/// <returns>The level</returns>
		protected override Level Build() {
			Log.Debug ("Braletix.LevelC1L5.Build()");
			base.Build();
			ShuffleBag = new BRIREVAN.Random.ShuffleBag(Prng);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 7
				}, 
				1);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 7
				}, 
				1);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 7
				}, 
				1);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 8
				}, 
				1);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 8
				}, 
				1);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 8
				}, 
				1);
			// Protos carry weight 2 against 1 for each particle: 6 particle weight and 6 proto
			// weight, so half of the draws are protos.
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Proto, 
					Flavor = TokenFlavor.Circle, 
					Number = 16 // Cherry
				}, 
				2);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Proto, 
					Flavor = TokenFlavor.Square, 
					Number = 17 // Apple
				}, 
				2);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Proto, 
					Flavor = TokenFlavor.Triangle, 
					Number = 18 // Melon
				}, 
				2);
			ShuffleBag.mode = ShuffleBagMode.AutoRefill;
			foreach (BRIREVAN.Random.ISpawnPoint spawnPoint in SpawnPoints) {
				spawnPoint.ShuffleBag = ShuffleBag;
			}
			return this;
		}
	}

	/// <summary>
	/// Chapter 2 | Level 1 "Facilitator"
	/// </summary>
	public class LevelC2L1 : BaseLevel {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC2L1"/> class.
		/// </summary>
		/// <param name="number">Number.</param>
		public LevelC2L1 (int number) : base(number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC2L1"/> class.
		/// </summary>
		/// <param name="metadata">Metadata.</param>
		public LevelC2L1 (LevelMetadata metadata) : base(metadata) {}

		/// <summary>
		/// Builds the level. With the following sequences with the following amounts:
		/// West CT, TT / North LL, CL: Circle, Square, Triangle 14 (1), negative Proto (1)
		/// East CT, TT / North RR, CR: Circle, Square, Triangle 5 and 7 (1)
		/// East CB, BB / South RR, CR: Circle, Square, Triangle 1 and 12 (1)
		/// West CB, BB / South LL, CL: Circle, Square, Triangle 4 and 8 (1)
		/// </summary>
		/// <returns>The level</returns>
		protected override Level Build() {
			Log.Debug ("Braletix.LevelC2L1.Build()");
			base.Build();

			// Create empty sequence
			ShuffleBags = new List<BRIREVAN.Random.ShuffleBag> ();

			// West CT, TT
			BRIREVAN.Random.ShuffleBag seq = new BRIREVAN.Random.ShuffleBag(Prng);
			seq.Id = "Fourteens";
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 14
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 14
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 14
				}, 
				1);
			// This is the only token here with a Charge set; the others keep the default charge of
			// TokenSerializer.
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Proto, 
					Flavor = TokenFlavor.Circle, 
					Charge = TokenCharge.Negative,
					Number = 20
				}, 
				1);
			// Every bag in this level is set to AutoRefill explicitly so none of the four pools
			// runs dry.
			seq.mode = ShuffleBagMode.AutoRefill;
			ShuffleBags.Add (seq);
			// One bag feeds four spawn fields, so those four points share a pool and draw it down
			// together.
			ShuffleBagWestCT = seq;
			ShuffleBagWestTT = seq;
			ShuffleBagNorthLL = seq;
			ShuffleBagNorthCL = seq;

			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "FivesAndSevens";
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 5
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 5
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 5
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 7
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 7
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 7
				}, 
				1);
			seq.mode = ShuffleBagMode.AutoRefill;
			ShuffleBags.Add (seq);
			ShuffleBagEastCT = seq;
			ShuffleBagEastTT = seq;
			ShuffleBagNorthRR = seq;
			ShuffleBagNorthCR = seq;

			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "OnesAndTwelves";
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 1
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 1
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 1
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 12
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 12
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 12
				}, 
				1);
			seq.mode = ShuffleBagMode.AutoRefill;
			ShuffleBags.Add (seq);
			ShuffleBagEastCB = seq;
			ShuffleBagEastBB = seq;
			ShuffleBagSouthRR = seq;
			ShuffleBagSouthCR = seq;

			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "FoursAndEights";
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 4
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 4
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 4
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 8
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 8
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 8
				}, 
				1);
			seq.mode = ShuffleBagMode.AutoRefill;
			ShuffleBags.Add (seq);
			ShuffleBagWestCB = seq;
			ShuffleBagWestBB = seq;
			ShuffleBagSouthLL = seq;
			ShuffleBagSouthCL = seq;
			return this;
		}
	}

	/// <summary>
	/// LevelC2L2
	/// </summary>
	public class LevelC2L2 : BaseLevel {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC2L2"/> class.
		/// </summary>
		/// <param name="number">Number.</param>
		public LevelC2L2 (int number) : base (number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC2L2"/> class.
		/// </summary>
		/// <param name="metadata">Metadata.</param>
		public LevelC2L2 (LevelMetadata metadata) : base (metadata) {}

		/// <summary>
		/// Builds the level.
		/// </summary>
		/// <returns>The level</returns>
		protected override Level Build() {
			Log.Debug ("Braletix.LevelC2L2.Build()");
			base.Build ();
			// None of this level's bags has a mode set, so each uses the ShuffleBag default.
			ShuffleBags = new List<BRIREVAN.Random.ShuffleBag> ();

			// Circle5, Triangle5
			BRIREVAN.Random.ShuffleBag seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "CircleAndTriangleFives";
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 5
				}, 
				1);
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle,
					Flavor = TokenFlavor.Triangle, 
					Number = 5 
				}, 
				1);
			// This bag is stored in ShuffleBags but assigned to no spawn field, so no side draws
			// from it through this method.
			ShuffleBags.Add (seq);

			// N5 - 14, S5-14
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "FiveToFourteen";
			// Numbers 5 to 14 at weight 2 each give 10 entries with 20 total weight, so each
			// number has a 1 in 10 chance per draw.
			for (int i = 5; i <= 14; ++i) {
				seq.Add(
					new TokenSerializer {
						Kind = TokenKind.Particle, 
						Flavor = TokenFlavor.Circle, 
						Number = i
					}, 
					2);				
			}
			// North and South share one bag, so draws on either side reduce the same pool.
			ShuffleBagNorth = seq;
			ShuffleBagSouth = seq;
			ShuffleBags.Add (seq);

			// Triangle5
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "TriangleFives";
			// A single entry at weight 8 means every draw from the east side is a triangle 5; the
			// weight only sets the pool size.
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 5
				}, 
				8);
			ShuffleBagEast = seq;
			ShuffleBags.Add (seq);

			// Square5
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "SquareFives";
			seq.Add (
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 5
				}, 
				8);
			ShuffleBagWest = seq;
			ShuffleBags.Add (seq);
			return this;
		}
	}

	/// <summary>
	/// Level C2L3
	/// </summary>
	public class LevelC2L3 : BaseLevel {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC2L3"/> class.
		/// </summary>
		/// <param name="number">Number.</param>
		public LevelC2L3 (int number) : base (number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC2L3"/> class.
		/// </summary>
		/// <param name="metadata">Metadata.</param>
		public LevelC2L3 (LevelMetadata metadata) : base (metadata) {}

		/// <summary>
		/// Builds the level.
		/// </summary>
		/// <returns>The level</returns>
		protected override Level Build() {
			Log.Debug ("Braletix.LevelC2L3.Build()");
			base.Build ();
			ShuffleBags = new List<BRIREVAN.Random.ShuffleBag> ();

			// Circle 1 - 5
			BRIREVAN.Random.ShuffleBag seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "CircleOneToFive";
			// Two passes add circles 1 to 5 twice, giving each number weight 2 across 10 entries.
			for (int rep = 1; rep <= 2; ++rep) {
				for (int i = 1; i <= 5; ++i) {
					seq.Add (new TokenSerializer {
						Kind = TokenKind.Particle, 
						Flavor = TokenFlavor.Circle, 
						Number = i
					}, 1);				
				}
			}
			// Like the circle bag in C2L2, this one is only listed in ShuffleBags and wired to no
			// side.
			ShuffleBags.Add (seq);

			// Twos
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "Twos";
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Circle, 
				Number = 2
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Square, 
				Number = 2
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Triangle, 
				Number = 2
			}, 3);
			ShuffleBagNorth = seq;
			ShuffleBags.Add (seq);

			// 13s
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "Thirteens";
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Circle, 
				Number = 13
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Square, 
				Number = 13
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Triangle, 
				Number = 13
			}, 3);
			ShuffleBagSouth = seq;
			ShuffleBags.Add (seq);

			// Mix of 1, 2, 7, 13, 14
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "Mix";
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 1
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 1
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 1
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 2
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 2
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 2
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 7
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 7
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 7
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 13
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 13
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 13
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 14
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 14
				}, 
				1);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 14
				}, 
				1);
			// East and West share this mix of 15 tokens, five numbers in three flavors at weight 1
			// each.
			ShuffleBagEast = seq;
			ShuffleBagWest = seq;
			ShuffleBags.Add (seq);
			return this;
		}
	}

	/// <summary>
	/// Level C2L4
	/// </summary>
	public class LevelC2L4 : BaseLevel {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC2L4"/> class.
		/// </summary>
		/// <param name="number">Number.</param>
		public LevelC2L4 (int number) : base(number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC2L4"/> class.
		/// </summary>
		/// <param name="metadata">Metadata.</param>
		public LevelC2L4 (LevelMetadata metadata) : base(metadata) {}

		/// <summary>
		/// Builds the level.
		/// </summary>
		/// <returns>The level</returns>
		protected override Level Build() {
			Log.Debug ("Braletix.LevelC2L4.Build()");
			base.Build();
			ShuffleBag = new BRIREVAN.Random.ShuffleBag(Prng);
			// The order of these five adds matters: SequenceRepeat below serves them in this
			// order, giving circle 7, triangle 7, apple, triangle 7, apple and then repeating.
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 7
				}, 
				1);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 7
				}, 
				1);
			// Apple appears twice in the order, so two of every five tokens served are apple
			// protos.
			ShuffleBag.Add (
				new TokenSerializer {
					Kind = TokenKind.Proto, 
					Flavor = TokenFlavor.Square, 
					Number = 17 // Apple
				}, 
				1);
			ShuffleBag.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 7
				}, 
				1);
			ShuffleBag.Add (
				new TokenSerializer {
					Kind = TokenKind.Proto, 
					Flavor = TokenFlavor.Square, 
					Number = 17 // Apple
				}, 
				1);
			// SequenceRepeat replays the added order instead of drawing at random, so reordering
			// the adds changes the play.
			ShuffleBag.mode = ShuffleBagMode.SequenceRepeat;
			foreach (BRIREVAN.Random.ISpawnPoint spawnPoint in SpawnPoints) {
				spawnPoint.ShuffleBag = ShuffleBag;
			}
			return this;
		}
	}

	/// <summary>
	/// Level C2L5
	/// </summary>
	public class LevelC2L5 : BaseLevel {

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC2L5"/> class.
		/// </summary>
		/// <param name="number">Number.</param>
		public LevelC2L5 (int number) : base(number) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BRIREVAN.Levels.Braletix.LevelC2L5"/> class.
		/// </summary>
		/// <param name="metadata">Metadata.</param>
		public LevelC2L5 (LevelMetadata metadata) : base(metadata) {}

		/// <summary>
		/// Builds the level by creating sequences and assigning them to the spawn points:
		/// 1) CircleOneToFive
		/// 2) TwosAndTweleves
		/// 3) ThreesAndThirteens
		/// 4) FivesAndPi
		/// 5) FoursAndFourteens
		/// </summary>
		/// <returns>The level</returns>
		protected override Level Build() {
			Log.Verbose ("Braletix.LevelC2L5.Build()");
			base.Build();
			ShuffleBags = new List<BRIREVAN.Random.ShuffleBag> ();

			// Circle 1 - 5
			BRIREVAN.Random.ShuffleBag seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "CircleOneToFive";
			// The same pattern as C2L3: circles 1 to 5 added twice, listed in ShuffleBags and
			// wired to no side.
			for (int rep = 1; rep <= 2; ++rep) {
				for (int i = 1; i <= 5; ++i) {
					seq.Add (new TokenSerializer {
						Kind = TokenKind.Particle, 
						Flavor = TokenFlavor.Circle, 
						Number = i
					}, 1);				
				}
			}
			ShuffleBags.Add (seq);

			// TwosAndTweleves
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "TwosAndTweleves";
			// Small numbers get weight 3 against 1 for the large partner, so of 12 total weight, 9
			// go to 2s and 3 to 12s.
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Circle, 
				Number = 2
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Circle, 
				Number = 12
			}, 1);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Square, 
				Number = 2
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Square, 
				Number = 12
			}, 1);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Triangle, 
				Number = 2
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Triangle, 
				Number = 12
			}, 1);
			ShuffleBagEast = seq;
			ShuffleBags.Add (seq);

			// ThreesAndThirteens
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "ThreesAndThirteens";
			// Threes at weight 3 and thirteens at weight 1 across three flavors give a 3 to 1
			// split over 12 total weight.
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Circle, 
				Number = 3
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Circle, 
				Number = 13
			}, 1);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Square, 
				Number = 3
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Square, 
				Number = 13
			}, 1);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Triangle, 
				Number = 3
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Triangle, 
				Number = 13
			}, 1);
			ShuffleBagWest = seq;
			ShuffleBags.Add (seq);

			// FivesAndPi
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "FivesAndPi";
			// Fives have weight 9 in total against 3 for the three protos, so a quarter of draws
			// are protos.
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Circle, 
					Number = 5
				}, 
				3);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Square, 
					Number = 5
				}, 
				3);
			seq.Add(
				new TokenSerializer {
					Kind = TokenKind.Particle, 
					Flavor = TokenFlavor.Triangle, 
					Number = 5
				}, 
				3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Proto, 
				Flavor = TokenFlavor.Circle, 
				Number = 16
			}, 1); // cherry
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Proto, 
				Flavor = TokenFlavor.Square, 
				Number = 17
			}, 1); // apple
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Proto, 
				Flavor = TokenFlavor.Triangle, 
				Number = 18
			}, 1); // melon
			// The four left and center-left points on the north and south edges share this one
			// bag.
			ShuffleBagNorthLL = seq;
			ShuffleBagSouthLL = seq;
			ShuffleBagNorthCL = seq;
			ShuffleBagSouthCL = seq;
			ShuffleBags.Add (seq);

			// FoursAndFourteens
			seq = new BRIREVAN.Random.ShuffleBag (Prng);
			seq.Id = "FoursAndFourteens";
			// Fours at weight 9 in total against 3 for fourteens, the same 3 to 1 split as the
			// other paired bags.
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Circle, 
				Number = 4
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Square, 
				Number = 4
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Triangle, 
				Number = 4
			}, 3);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Circle, 
				Number = 14
			}, 1);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Square, 
				Number = 14
			}, 1);
			seq.Add (new TokenSerializer {
				Kind = TokenKind.Particle, 
				Flavor = TokenFlavor.Triangle, 
				Number = 14
			}, 1);
			// The right and center-right points on both edges share this bag, mirroring the
			// left-side assignment above.
			ShuffleBagNorthRR = seq;
			ShuffleBagSouthRR = seq;
			ShuffleBagNorthCR = seq;
			ShuffleBagSouthCR = seq;
			ShuffleBags.Add (seq);
			return this;
		}
	}
}
