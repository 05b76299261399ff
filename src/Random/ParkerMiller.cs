using System;
using System.Globalization;

namespace BRIREVAN.Random
{
  /*! --------------------------------------------------------------
   * ParkerMiller class uses the Parker-Miller pseudo random number generator
   * with both relatively good randomness and speed.
   *
   * https://stackoverflow.com/questions/1738024/is-parkmiller-prng-safe-for-use
   * ---------------------------------------------------------------*/
  public class ParkerMiller : IRandom
  {
    private long seed;
    public ParkerMiller()
    {
      seed = 1;
    }
    public ParkerMiller(string hexSeed)
    {
      // Parses hex without a prefix, for example "1A2B" gives 6699; bad input throws
      // FormatException.
      seed = Int64.Parse(hexSeed, NumberStyles.HexNumber);
    }
    public ParkerMiller(long intSeed)
    {
      seed = intSeed;
    }
    public long Seed()
    {
      return seed;
    }
    public long Seed(long s)
    {
      seed = s;
      return seed;
    }
    public long Seed(string hexSeed)
    {
      seed = Int64.Parse(hexSeed, NumberStyles.HexNumber);
      return seed;
    }
    // random number between 0.0 and 1.0, inclusive of 0.0 and exclusive of 1.0
    public double Random() {
      seed = generate(seed);
      // Dividing by 2147483647 maps results from 1 to 2147483646 into (0,1) for a positive seed.
      return seed / 2147483647.0;
    }
    // returns an integer between min and max inclusive
    public long Random(long min, long max) {
      seed = generate(seed);
      double rand = (seed / 2147483647.0);
      // Rounds to the nearest whole number, so min and max are each chosen only about half as
      // often as the values between them.
      return ((long)Math.Floor(min + (max - min) * rand + 0.5));
    }
    /// <summary>
    /// Stateless form: the same seed always gives the same result, which makes date seeds
    /// repeatable.
    /// </summary>
    public static long Random(long seed, long min, long max) {
      long newseed = generate(seed);
      double rand = (newseed / 2147483647.0);
      return ((long)Math.Floor(min + (max - min) * rand + 0.5));     
    }
    private static long generate(long x) {
      // The product fits in a long for seeds below 2^31.
      return (x*16807)%2147483647;
    }
    public override string ToString()
    {
      return seed.ToString("X");
    }
  }
}
