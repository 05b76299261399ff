/*
 * Caches a single SeedCollection until Clear, loading it from a JSON resource for some product
 * codes and starting it empty for others. It also derives repeatable seeds from a day count.
 */
using System;
using BRIREVAN.Products;
using BRIREVAN.Serializers;
using UnityEngine;

namespace BRIREVAN.Random
{
  public static class SeedFactory
  {
    private static SeedCollection seeds = null;
    public static SeedCollection Create()
    {
      return Create(Product.ProductCode);
    }
    public static SeedCollection Create(ProductCode code)
    {
      Log.Verbose($"SeedFactory.Create(code: {code})");
      // The cache ignores the code, so after the first call every code gets the same collection
      // until Clear is called.
      if (seeds == null)
      {
        string filename;
        switch (code)
        {
          case ProductCode.Core:
          case ProductCode.Zen:
            filename = code.ToString() + "/seeds";
            Log.Debug($"SeedFactory.Create(code: {code}) loading resource {code}");
            seeds = JsonIO.LoadFromResource<SeedCollection>(filename, true);
            break;
          case ProductCode.Braletix:
          case ProductCode.Poker:
          case ProductCode.Puz:
            Log.Debug($"SeedFactory.Create(code: {code}) creating default SeedCollection");
            seeds = new SeedCollection();
            break;
          default:
            Log.Error($"SeedCollection.Create(code: {code}) unknown ProductCode. Creating default SeedCollection.");
            seeds = new SeedCollection();
            break;
        }
      }
      return seeds;
    }
    public static void Clear()
    {
      seeds = null;
    }
    public static string SeedFromDate(DateTime date, int offset = 0)
    {
      DateTime baseDate = new DateTime(1970, 1, 1);
      // Counts whole days since the base date, so the time of day is dropped, then adds offset.
      // One ParkerMiller step maps the count into 10000 to 2000000000. For example, the day after
      // the base date gives count 1, then 16807, then 25653, returned as "6435".
      long count = (long)(date - baseDate).TotalDays + offset;
      long seedinit = ParkerMiller.Random(count, 10000, 2000000000);
      return seedinit.ToString("X");
    }
  }
}
