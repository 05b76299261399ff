/*
 * Keeps a serializable list of seed records and picks a seed from it, either the entry after a
 * given seed or a random entry. When the list is empty, Random generates a new five-digit hex seed
 * that is returned but not added to the list.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using BRIREVAN.Serializers;
using UnityEngine;

// https://github.com/jacobdufault/fullserializer

namespace BRIREVAN.Random
{
  /*! --------------------------------------------------------------
   * SeedCollection class stores seeds and their metadata.
   * 
   * ---------------------------------------------------------------*/
  [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
  public class SeedCollection : ISeedCollection
  {
    public SeedCollection() : base()
    {
      // Allows JsonWriter to SaveAsResource if Seeds was not loaded
      Seeds = new List<SeedMetadata>();
    }
    /// <summary>
    /// Only members marked fsProperty are serialized, so this list is the only persisted state.
    /// </summary>
    [fsProperty] public List<SeedMetadata> Seeds { get; set; }
    protected SeedMetadata RandomSeed { get { return GetRandomSeed(); } }
    public bool Contains(string seed)
    {
      int index = Seeds.FindIndex(s => s.Seed == seed);
      return index >= 0;
    }
    public SeedMetadata Next(string seed)
    {
      Log.Debug($"SeedCollection.Next(seed: {seed})");
      int index = Seeds.FindIndex(s => s.Seed == seed);
      if (index >= 0)
      {
        // Wraps to the start. For example, with three seeds the last one, at index 2, is followed
        // by index 0.
        index++;
        if (index >= Seeds.Count)
        {
          index = 0;
        }
        return Seeds[index];
      }
      Log.Warning($"SeedCollection.Next(seed: {seed}) didn't find seed, generating a random seed");
      return Random();
    }
    public SeedMetadata Random()
    {
      Log.Debug($"SeedCollection.Random()");
      if (Seeds.Count < 1)
      {
        Log.Debug($"SeedCollection.Random() generating a random seed");
        return RandomSeed;
      }
      // The upper bound of the integer Range is exclusive, so the index already falls between 0
      // and Count - 1.
      int index = UnityEngine.Random.Range(0, Seeds.Count);
      if (index >= Seeds.Count)
      {
        // keep the index within range
        index = Seeds.Count - 1;
      }
      return Seeds[index];
    }
    protected virtual SeedMetadata GetRandomSeed()
    {
      Log.Debug($"SeedMetadata.GetRandomSeed()");
      SeedMetadata result = new SeedMetadata();
      int min = Int32.Parse("10000", System.Globalization.NumberStyles.HexNumber);
      int max = Int32.Parse("FFFFF", System.Globalization.NumberStyles.HexNumber);
      // Gives 0x10000 to 0xFFFFE, so the hex string always has five digits. For example, 65536
      // becomes "10000".
      int val = UnityEngine.Random.Range(min, max);
      result.Seed = val.ToString("X");
      return result;
    }
    public override string ToString()
    {
      return $"{base.ToString()}, Seeds.Count={Seeds.Count}";
    }
  }
}
