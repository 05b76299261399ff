/*
 * Three level types each override Build to fill shuffle bags with token descriptions and hand
 * those bags to the level's draw sources. Each Build runs the base Build first, then creates bags
 * seeded from the level's Prng, adds tokens with a copy count, and assigns the bags. The daily
 * level and the workshop share one bag across every spawn point, while the tutorial keeps a list
 * of named bags wired to individual directional bag fields.
 */
using System.Collections.Generic;

using UnityEngine;

	using BRIREVAN.Events;
	using BRIREVAN;
	using BRIREVAN.Random;
	using BRIREVAN.Tokens;

	namespace BRIREVAN.Levels.Braletix
	{

		#region Daily - C

		/// <summary>
		/// A custom level loosley designed around today's crazy
		/// </summary>
		public class LevelDailyC : BaseLevel
		{
			#region Constructors
			public LevelDailyC(int number)
				: base(number)
			{
				;
			}
			public LevelDailyC(LevelMetadata metadata)
				: base(metadata)
			{
				;
			}
			#endregion
			#region Build

			protected override Level Build()
			{
				Log.Debug(string.Format("Braletix.LevelDailyC.Build()"));

				base.Build();

				// The new bag is seeded from Prng, which is read only after base.Build has run.
				ShuffleBag = new ShuffleBag(Prng);
				int count = 4;

				// Five numbers times three flavors times a count of 4 gives 60 tokens: 20 per
				// flavor and 12 per number.
				for (int i = 1; i <= 5; i++)
				{
					ShuffleBag.Add(new TokenSerializer()
					{
						Kind = TokenKind.Particle,
						Flavor = TokenFlavor.Circle,
						Number = i
					}, count);
					ShuffleBag.Add(new TokenSerializer()
					{
						Kind = TokenKind.Particle,
						Flavor = TokenFlavor.Square,
						Number = i
					}, count);
					ShuffleBag.Add(new TokenSerializer()
					{
						Kind = TokenKind.Particle,
						Flavor = TokenFlavor.Triangle,
						Number = i
					}, count);
				}

				ShuffleBag.mode = ShuffleBagMode.AutoRefill;

				// Every spawn point receives the same bag instance, so draws at any point take
				// from one shared pool.
				foreach (var SpawnPoint in SpawnPoints)
				{
					SpawnPoint.ShuffleBag = ShuffleBag;
				}
				return this;
			}
			#endregion
		}
		#endregion
	#region Tutorial 1 - Bag Omega White
	/// <summary>
	/// A custom level loosley designed and customized for the first tutorial
	/// </summary>
	public class LevelT1BagOmegaWhite : BaseLevel
	{
		#region Constructors
		public LevelT1BagOmegaWhite(int number)
			: base(number)
		{
			;
		}
		public LevelT1BagOmegaWhite(LevelMetadata metadata)
			: base(metadata)
		{
			;
		}
		#endregion
		#region Build

		protected override Level Build()
		{
			Log.Debug(string.Format("Braletix.LevelT1BagOmegaWhite.Build()"));

			base.Build();


			// A fresh list replaces any list base.Build left, and each of the three bags added to
			// it carries an Id.
			ShuffleBags = new List<ShuffleBag>();

// Omega White
			var OmegaWhiteBag = new ShuffleBag(Prng) { Id = "OmegaWhite" };

			OmegaWhiteBag.Add(new TokenSerializer(){
				Kind = TokenKind.Proto,
				Flavor = TokenFlavor.OmegaWhite,
			}, 16);

			ShuffleBags.Add(OmegaWhiteBag);

			// The OmegaWhite bag, holding 16 copies of one Proto token, backs eight of the ten
			// directional fields. Only WestCT and EastCT get other bags below.
			ShuffleBagNorth = OmegaWhiteBag;
			ShuffleBagEastTT = OmegaWhiteBag;
			ShuffleBagEastCB = OmegaWhiteBag;
			ShuffleBagEastBB = OmegaWhiteBag;
			ShuffleBagSouth = OmegaWhiteBag;
			ShuffleBagWestTT = OmegaWhiteBag;
			ShuffleBagWestCB = OmegaWhiteBag;
			ShuffleBagWestBB = OmegaWhiteBag;

// Red Three

			var RedThreeBagOffensive = new ShuffleBag(Prng) { Id= "Square3" };

			RedThreeBagOffensive.Add(new TokenSerializer(){
				Kind = TokenKind.Particle,
				Flavor = TokenFlavor.Square,
				Number = 3
			}, 16);

			ShuffleBags.Add(RedThreeBagOffensive);

			// WestCT alone draws from the 16 Square tokens numbered 3.
			ShuffleBagWestCT = RedThreeBagOffensive;

// Bag 14
			var ColorBag = new List<TokenFlavor> {
			       TokenFlavor.Circle,
			       TokenFlavor.Square,
			       TokenFlavor.Triangle
			};

			var Bag14 = new ShuffleBag(Prng) { Id = "Bag14" };

			// Index i walks ColorBag, adding 4 each of Circle, Square and Triangle tokens numbered
			// 14, for 12 tokens in all.
			for (int i =0; i< 3; i++){
				Bag14.Add(new TokenSerializer(){
					Kind = TokenKind.Particle,
					Number = 14,
					Flavor = ColorBag[i]
				}, 4);
			}

			ShuffleBags.Add(Bag14);

			ShuffleBagEastCT = Bag14;



			return this;
		}
		#endregion
	}
	#endregion
		#region Workshop

		/// <summary>
		/// A custom level loosley designed and customized for testing and development purposes
		/// </summary>
		public class LevelWorkshop : BaseLevel
		{
			#region Constructors
			public LevelWorkshop(int number)
				: base(number)
			{
				;
			}
			public LevelWorkshop(LevelMetadata metadata)
				: base(metadata)
			{
				;
			}
			#endregion
			#region Build

			protected override Level Build()
			{
				Log.Debug(string.Format("Braletix.LevelWorkshop.Build()"));

				base.Build();

				// The default bag is built only when base.Build left both ShuffleBag and
				// ShuffleBags null. If either one is set, those bags are kept and the spawn points
				// are not reassigned.
				if(ShuffleBag == null && ShuffleBags == null)
				{
					ShuffleBag = new ShuffleBag(Prng);
					int count = 4;

					for (int i = 1; i <= 5; i++)
					{
						ShuffleBag.Add(new TokenSerializer()
						{
							Kind = TokenKind.Particle,
							Flavor = TokenFlavor.Circle,
							Number = i
						}, count);
						ShuffleBag.Add(new TokenSerializer()
						{
							Kind = TokenKind.Particle,
							Flavor = TokenFlavor.Square,
							Number = i
						}, count);
						ShuffleBag.Add(new TokenSerializer()
						{
							Kind = TokenKind.Particle,
							Flavor = TokenFlavor.Triangle,
							Number = i
						}, count);
					}

					ShuffleBag.mode = ShuffleBagMode.AutoRefill;

					// This is the same wiring as the daily level: all spawn points share the one
					// bag in AutoRefill mode.
					foreach (var SpawnPoint in SpawnPoints)
					{
						SpawnPoint.ShuffleBag = ShuffleBag;
					}
				}
				return this;
			}
			#endregion
		}
		#endregion Workshop Ends

	}
