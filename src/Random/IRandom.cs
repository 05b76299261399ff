/*
 * Seedable random source; each Seed overload returns a long, and a seed can be given as a long or
 * a hex string.
 */
namespace BRIREVAN.Random
{
	public interface IRandom
	{
		long Seed();
		long Seed(long s);
		long Seed(string hexSeed);

		double Random();
		long Random(long min, long max);
	}
}
