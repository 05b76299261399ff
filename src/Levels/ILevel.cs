/*
 * Level data contract: LevelKind tags a level's mode, and ILevel holds a level's identity, turn
 * and score counters, layout, spawn points, and the seeds, PRNG and shuffle bags used to randomize
 * it. ILevel also requires JSON serialization and reset. Both are declarations only, so any
 * behaviour comes from the classes that implement ILevel.
 */
using BRIREVAN.Events;
using BRIREVAN.Random;
using System.Collections.Generic;

namespace BRIREVAN.Levels
{
	public enum LevelKind
	{
		/// <summary>
		/// Values step by 1000, and None is -1000, not 0, so default(LevelKind), which is 0, is
		/// Campaign rather than None.
		/// </summary>
		None = -1000,
		Campaign = 0,
		Daily = 1000,
		Workshop = 2000,
		Tutorial = 3000
	}

	public interface ILevel : IJsonSerializable, IResetable
	{
		string Id { get; set; }
		int Number { get; set; }
		LevelKind Kind { get; set; }
		int Turn { get; set; }
		int MagicSquaresPerLevel { get; set; }
		int Matches { get; set; }
		int MagicSquares { get; set; }
		/// <summary>
		/// IsLevelUp is read-only here, so callers can only read it and the implementing class
		/// supplies its value.
		/// </summary>
		bool IsLevelUp { get; }
		string Layout { get; set; }
		string Caption { get; set; }
		int DesignScore { get; set; }
		LevelDifficulty LevelDifficulty { get; set; }
		string LeaderboardId { get; set; }
		List<ISpawnPoint> SpawnPoints { get; set; }

		/// <summary>
		/// The plain directional bags come first, followed by groups of four whose suffixes pair
		/// North/South with East/West.
		/// </summary>
		ShuffleBag ShuffleBagNorth { get; set; }
		ShuffleBag ShuffleBagSouth { get; set; }
		ShuffleBag ShuffleBagEast { get; set; }
		ShuffleBag ShuffleBagWest { get; set; }

		ShuffleBag ShuffleBagNorthLL { get; set; }
		ShuffleBag ShuffleBagSouthLL { get; set; }
		ShuffleBag ShuffleBagEastTT { get; set; }
		ShuffleBag ShuffleBagWestTT { get; set; }

		ShuffleBag ShuffleBagNorthCL { get; set; }
		ShuffleBag ShuffleBagSouthCL { get; set; }
		ShuffleBag ShuffleBagEastCT { get; set; }
		ShuffleBag ShuffleBagWestCT { get; set; }

		ShuffleBag ShuffleBagNorthCR { get; set; }
		ShuffleBag ShuffleBagSouthCR { get; set; }
		ShuffleBag ShuffleBagEastCB { get; set; }
		ShuffleBag ShuffleBagWestCB { get; set; }

		ShuffleBag ShuffleBagNorthRR { get; set; }
		ShuffleBag ShuffleBagSouthRR { get; set; }
		ShuffleBag ShuffleBagEastBB { get; set; }
		ShuffleBag ShuffleBagWestBB { get; set; }

		string Seed { get; set; }
		/// <summary>
		/// PreviousSeed has no setter in this interface, unlike Seed.
		/// </summary>
		string PreviousSeed { get; }
		ISeedCollection Seeds { get; set; }
		IRandom Prng { get; set; }

		ShuffleBag ShuffleBag { get; set; }
		List<ShuffleBag> ShuffleBags { get; set; }
	}
}
