/*
 * Stores one seed string with statistics gathered from games played on it. Only the properties
 * marked fsProperty are serialized.
 */
using System;
using FullSerializer;

namespace BRIREVAN.Random
{
  /*! --------------------------------------------------------------
   * SeedMetadata class stores an existing seed and its score and game outcomes.
   * 
   * ---------------------------------------------------------------*/
  [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
  public class SeedMetadata
  {
    /// <summary>
    /// Seed goes through virtual accessors so subclasses can change how it is stored.
    /// SeedCollection finds entries by an exact, case-sensitive match on this value.
    /// </summary>
    [fsProperty] public string Seed { get { return GetSeed(); } set { SetSeed(value); } }
    [fsProperty] public int ScoreAverage { get; set; }
    [fsProperty] public int ScoreMax { get; set; }
    [fsProperty] public int CascadeMax { get; set; }
    [fsProperty] public int LevelUps { get; set; }  
    [fsProperty] public int TurnsAverage { get; set; }
    [fsProperty] public int GameoCount { get; set; }
    [fsProperty] public string BadSeedCause { get; set; }
    [fsProperty] public string MovesListLevelUp { get; set; }
    [fsProperty] public string MovesListCascade { get; set; }
    /// <summary>
    /// The backing field has no fsProperty, so under opt-in serialization the value is saved once,
    /// through the Seed property.
    /// </summary>
    private string seed;
    protected virtual string GetSeed()
    {
      return seed;
    }
    protected virtual void SetSeed(string value)
    {
      seed = value;
    }
    public override string ToString()
    {
      return $"{base.ToString()}, Seed {Seed}, ScoreAverage {ScoreAverage}";
    }
  }
}
