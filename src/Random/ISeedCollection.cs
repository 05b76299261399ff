/*
 * Holds a list of SeedMetadata and supports membership checks, lookup of the next seed after a
 * given one, and random selection.
 */
using System.Collections.Generic;

namespace BRIREVAN.Random
{
	public interface ISeedCollection
	{
		List<SeedMetadata> Seeds { get; set; }

		bool Contains(string seed);
		SeedMetadata Next(string seed);
		SeedMetadata Random();
	}
}
