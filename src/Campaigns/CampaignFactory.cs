/*
 * Loads, caches and instantiates campaigns for the product code captured at Reset.
 * CampaignMetadata builds one id's metadata once, in this order: the main Resources JSON under the
 * campaign path, then numbered level packs, then daily seeds taken from the clock's date, then
 * workshop levels read from disk. The result is kept in a dictionary until Reset. TypeOf maps
 * product code and id to a concrete campaign class, and Create instantiates that class and can
 * initialize its players from metadata. The static constructor calls Reset, so the product code,
 * cache and clock are filled before first use.
 */
namespace BRIREVAN.Campaigns {
  using System;
  using System.Collections.Generic;
  using UnityEngine;
  using BRIREVAN.Campaigns.Core;
  using BRIREVAN.Levels;
  using BRIREVAN.Players;
  using BRIREVAN.Products;
  using BRIREVAN.Random;

  using Newtonsoft.Json;
  using System.IO;
  using BRIREVAN.Clocks;

  public static class CampaignFactory {
    /// <summary>
    /// Supplies Today for daily seeds. Reset overwrites it with a new SystemClock, so any
    /// substitute clock must be assigned after every Reset.
    /// </summary>
    private static BRIREVAN.Clocks.ISystemClock systemClock;

    public static BRIREVAN.Clocks.ISystemClock SystemClock {
      get { return systemClock; }
      set { systemClock = value; }
    }

    /// <summary>
    /// Captured by Reset only. A later change to Product.ProductCode affects neither paths nor
    /// TypeOf until Reset runs again.
    /// </summary>
    static ProductCode productCode;

    /// <summary>
    /// Cache keyed by campaign id. Entries are only dropped when Reset replaces the whole
    /// dictionary.
    /// </summary>
    static Dictionary<string, CampaignMetadata> campaignMetadata;
        
    /// <summary>
    /// Never assigned in this class. CampaignNetworkHandler reads it to count participant players
    /// and to start or resume a campaign.
    /// </summary>
    public static CampaignMetadata Builder { get; set; }

    static CampaignFactory() {
      Log.Debug("CampaignFactory()");
      Reset();
    }

    /// <summary>
    /// Builds a Resources-relative path with no extension. For example, product code Zen and id
    /// "C1" give "Zen/Campaigns/C1".
    /// </summary>
    static public string CampaignPath(string id) {
      string separator = "/";
      string[] components = { productCode.ToString(), "Campaigns", id };
      string path = string.Join(separator, components);
      return path;
    }

    public static void Reset() {
      Log.Debug("CampaignFactory.Reset()");

      productCode = Product.ProductCode;
      // A fresh dictionary forces the next CampaignMetadata call to reload from Resources and
      // disk, and to recompute daily seeds.
      campaignMetadata = new Dictionary<string, CampaignMetadata>();
      SystemClock = new SystemClock();
    }

    /// <summary>
    /// Returns number of levels in selected Campaign
    /// </summary>
    public static int LevelCount(string id) {
      if (string.IsNullOrEmpty(id)) {
        Log.Warning("CampaignFactory.LevelCount() empty id, setting default id='C1'");
        id = "C1";
      }

      // The count includes main, level pack, daily and workshop levels, because all of them are
      // merged into cm.Levels.
      CampaignMetadata cm = CampaignMetadata(id);
      return cm.Levels.Count;
    }

    /// <summary>
    /// Returns number of players in campaign for Level static method
    /// </summary>
    public static int PlayerCount(string id) {
      if (string.IsNullOrEmpty(id)) {
        Log.Warning("CampaignFactory.PlayerCount() empty id, setting default id='C1'");
        id = "C1";
      }

      CampaignMetadata cm = CampaignMetadata(id);
      // Players come only from the main metadata file. Level packs and workshop files add levels
      // only.
      return cm.Players.Count;
    }

    /// <summary>
    /// Returns the Type of campaign with the given id
    /// </summary>
    public static Type TypeOf(string id) {
      if (string.IsNullOrEmpty(id)) {
        Log.Warning("CampaignFactory.TypeOf() empty id, setting default id='C1'");
        id = "C1";
      }
      // Unknown ids log an error and fall back to that product's first campaign, and an unknown
      // product falls back to the core TutorialCampaign. For example, Poker with "C3" gives
      // LANPlayCampaign, while Poker with "C9" logs and gives SolitaireCampaign.
      switch (productCode) {
      case ProductCode.Core:
        switch (id) {
        case "C1": return typeof(TutorialCampaign);
        case "C2": return typeof(FirstCampaign);
        default:
          Log.Error("CampaignFactory.TypeOf(id: " + id + ") unknown Core campaign id");
          return typeof(TutorialCampaign);
        }
      case ProductCode.Zen:
        switch (id) {
        case "C1": return typeof(BRIREVAN.Campaigns.Zen.MainCampaign);
        default:
          Log.Error("CampaignFactory.TypeOf(id: " + id + ") unknown Zen campaign id");
          return typeof(BRIREVAN.Campaigns.Zen.MainCampaign);
        }
      case ProductCode.Braletix:
        switch (id) {
        case "C1": return typeof(BRIREVAN.Campaigns.Braletix.MainCampaign);
        default:
          Log.Error("CampaignFactory.TypeOf(id: " + id + ") unknown Braletix campaign id");
          return typeof(BRIREVAN.Campaigns.Braletix.MainCampaign);
        }
      case ProductCode.Poker:
        switch (id) {
        case "C1": return typeof(BRIREVAN.Campaigns.Poker.SolitaireCampaign);
        case "C2": return typeof(BRIREVAN.Campaigns.Poker.LocalPlayCampaign);
        case "C3": return typeof(BRIREVAN.Campaigns.Poker.LANPlayCampaign);
        case "C4": return typeof(BRIREVAN.Campaigns.Poker.InternetPlayCampaign);
        default:
          Log.Error("CampaignFactory.TypeOf(id: " + id + ") unknown Poker campaign id");
          return typeof(BRIREVAN.Campaigns.Poker.SolitaireCampaign);
        }
      case ProductCode.Puz:
        switch (id) {
        case "C1": return typeof(BRIREVAN.Campaigns.Puz.FirstCampaign);
        case "C2": return typeof(BRIREVAN.Campaigns.Puz.BotsCampaign);
        default:
          Log.Error("CampaignFactory.TypeOf(id: " + id + ") unknown Puz campaign id");
          return typeof(BRIREVAN.Campaigns.Puz.FirstCampaign);
        }
      case ProductCode.Booby:
        switch (id) {
        case "C1": return typeof(BRIREVAN.Campaigns.Booby.TutorialCampaign);
        case "C2": return typeof(BRIREVAN.Campaigns.Booby.FirstCampaign);
        default:
          Log.Error("CampaignFactory.TypeOf(id: " + id + ") unknown Booby campaign id");
          return typeof(BRIREVAN.Campaigns.Booby.TutorialCampaign);
        }
      default:
        Log.Error("CampaignFactory.TypeOf(id: " + id + ") unknown productCode=" + productCode);
        return typeof(TutorialCampaign);
      }
    }

    /// <summary>
    /// Returns CampaignMetadata, loading if neccessary
    /// </summary>
    public static CampaignMetadata CampaignMetadata(string id) {
      if (string.IsNullOrEmpty(id)) {
        Log.Warning("CampaignFactory.CampaignMetadata(id:) empty id, setting default id='C1'");
        id = "C1";
      }

      CampaignMetadata cm;
      // A cached entry is returned as is, so later changes to Resources or workshop files are not
      // seen until Reset.
      if (campaignMetadata.ContainsKey(id)) {
        cm = campaignMetadata[id];
      } else {
        // If the main file is missing, this default survives with Id "C1" whatever id was asked
        // for. Level packs and workshop levels are still appended, and the result is still cached.
        cm = new CampaignMetadata();
        string separator = "/";
        string[] components;

        // load main metadata
        components = new string[] { CampaignPath(id), "metadata" };
        string mainFilename = string.Join(separator, components);
        TextAsset mainMetadata = (TextAsset)Resources.Load(mainFilename, typeof(TextAsset));
        if (mainMetadata != null) {
          Log.Debug("CampaignFactory.LevelMetadata() loaded metadata at filename=" + mainFilename);
          // Newtonsoft builds the object through the parameterless constructor, so properties
          // absent from the JSON keep the defaults set by Initialize.
          cm = JsonConvert.DeserializeObject<CampaignMetadata>(mainMetadata.text);
        } else {
          Log.Error("CampaignFactory.LevelMetadata() failed to load metadata at filename=" + mainFilename);
        }

        // load levelpack metadata
        int levelPackIndex = 1;
        // Tries levelpack1, levelpack2 and so on, stopping at the first missing file. With
        // levelpack1 and levelpack3 but no levelpack2, levelpack3 is never read. Setting the index
        // to 0 is the loop exit.
        while (levelPackIndex > 0) {
          string levelPackName = "levelpack" + levelPackIndex;
          components = new string[] { CampaignPath(id), levelPackName };
          string levelPackFilename = string.Join(separator, components);
          TextAsset levelPack = (TextAsset)Resources.Load(levelPackFilename, typeof(TextAsset));
          if (levelPack != null) {
            Log.Debug("CampaignFactory.LevelMetadata() loaded levelpack metadata at levelPackFilename=" + levelPackFilename);
            LevelPackMetadata lpm = JsonConvert.DeserializeObject<LevelPackMetadata>(levelPack.text);
            // Pack levels are appended after the main file's levels, in pack order.
            cm.Levels.AddRange(lpm.Levels);
            levelPackIndex++;
          } else {
            levelPackIndex = 0;
          }
        }

        // customize daily metadata with daily seed        
        foreach (LevelMetadata lm in cm.LevelsByKind(LevelKind.Daily)) {
          // The offset differs by level number, for example Number 3 gives 300000. The seed is
          // fixed when the metadata is first cached, so it does not roll over to a new day until
          // Reset. The leaderboard id is "Z" plus the seed.
          string dailySeed = SeedFactory.SeedFromDate(SystemClock.Today, lm.Number * 100000);
          lm.Seed = dailySeed;
          lm.LeaderboardId = "Z"+dailySeed;
        }

        // Load Levels from Workshop folder
        var files = LevelMetadataIO.FindLevelWorkshopFilenames();
        // Workshop numbering starts at 1 on its own, separate from the numbers of other levels. A
        // file that fails to load is skipped and uses no number.
        int number = 1;
        foreach (string levelWorkshopFilename in files) {
          var workshopLM = LevelMetadataIO.Load(levelWorkshopFilename);
          if (workshopLM != null) {
            workshopLM.Kind = LevelKind.Workshop;
            workshopLM.ClassName = "BRIREVAN.Levels.Braletix.LevelWorkshop";
            workshopLM.Number = number;

            // fix up paths for layout and icon
            workshopLM.Path = Path.GetDirectoryName(levelWorkshopFilename);
            if (workshopLM.Path != null) {
              var layoutFilename = Path.Combine(workshopLM.Path, "layout.txt");
              if (File.Exists(layoutFilename)) {
                workshopLM.Layout = layoutFilename;
              }
              var iconFilename = Path.Combine(workshopLM.Path, "icon.txt");
              if (File.Exists(iconFilename)) {
                workshopLM.Icon = iconFilename;
              } else {
                // Without icon.txt the icon falls back to the layout. That may be just the loaded
                // value if layout.txt is also absent.
                workshopLM.Icon = workshopLM.Layout;
              }
            }
            workshopLM.LeaderboardId = workshopLM.Id;
            // Add to the metadata
            cm.Levels.Add(workshopLM);
            number++;
          }
        }
        // Stored only after every step has finished, so a partly built entry is never visible in
        // the cache.
        campaignMetadata[id] = cm;
      }

      return cm;
    }

    /// <summary>
    /// Creates the default ICampaign for the selected campaign
    /// </summary>
    public static ICampaign Create(string id) {
      Log.Debug("CampaignFactory.Create(id: " + id + ")");

      // Because TypeOf falls back on unknown ids, an unknown id still yields a campaign of the
      // fallback type. Activator needs a public parameterless constructor on that type.
      Type campaignType = TypeOf(id);
      Log.Debug("CampaignFactory.Create(id: " + id + ") productCode=" + productCode + ", TypeOf" + id + "=" + campaignType);
      ICampaign campaign = (ICampaign)Activator.CreateInstance(campaignType);
      return campaign;
    }

    /// <summary>
    /// Create an ICampaign using the passed in CampaignMetadata
    /// Sets up Players in Campaign using PlayerMetadata
    /// </summary>
    public static ICampaign Create(CampaignMetadata metadata) {
      Log.Debug("CampaignFactory.Create(metadata: " + metadata + ")");
      // The player list comes from the campaign type itself, and metadata only initializes those
      // players, matched by Id. Metadata players with no match are ignored. Campaign players
      // without metadata are logged and left uninitialized.
      ICampaign campaign = Create(metadata.Id);

      for(int playerIndex = 0; playerIndex < campaign.Players.Count; playerIndex++) {
        // Find metadata matching id
        PlayerMetadata pmd = metadata.Players.Find(p => p.Id == campaign.Players[playerIndex].Id);
        if(pmd != null) {
          campaign.Players[playerIndex].Initialize(pmd);
        } else {
          Log.Error("CampaignFactory.Create(metadata: " + metadata + ") failed to find metadata for player.id=" + campaign.Players[playerIndex].Id);
        }
      }

      return campaign;
    }




  }
}
