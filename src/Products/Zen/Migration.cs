/*
 * Moves Zen data stored by older releases into the layout the current release reads. When the From
 * and To version strings differ, Migrate runs the needed steps in order and then saves To. Later
 * steps read keys that earlier steps write. The steps work through the shared Settings store,
 * PlayerPrefs, the game manager's campaign and directories on disk. An exception in any step skips
 * the remaining steps, but To is still saved.
 */
using System;
using System.IO;
using LitJson;

using Semver;
using BRIREVAN.Campaigns;
using BRIREVAN.Campaigns.Zen;
using BRIREVAN.Extensions;
using UnityEngine;

namespace BRIREVAN.Products.Zen
{
  /*! --------------------------------------------------------------
   * Migration class allows developers to create migration methods
   * which move data from previous versions to the current product
   * version.
   * 
   * ---------------------------------------------------------------*/
  public class Migration : BRIREVAN.Products.Migration
  {
    public Migration() : base()
    {
    }
    public override void Migrate()
    {
      Log.Debug($"Zen.Migration.Migrate() this={this}");
      SemVersion fromVersion = SemVersion.Parse(From.version, SemVersionStyles.Any);
      // Equal versions mean no step runs and nothing is saved.
      if (From.version != To.version)
      {
        try
        {
          // "0.0.0" is Version's default, meaning no stored version, and it adds the 1.0 step
          // before the others. Otherwise the first matching branch decides. For example, From
          // "2.0.7" is not below 2.0.6 but is below 2.0.8, so only Migrate206To208 runs. From at
          // or above 2.0.8 runs no step but still saves To.
          if  ( From.version == "0.0.0" )
          {
            Migrate100To200();
            Migrate200To206();
            Migrate206To208();
          }
          else if  ( SemVersion.ComparePrecedence(fromVersion, SemVersion.Parse("2.0.6", SemVersionStyles.Any)) < 0 )
          {
            Migrate200To206();
            Migrate206To208();
          }
          else if ( SemVersion.ComparePrecedence(fromVersion, SemVersion.Parse("2.0.8", SemVersionStyles.Any)) < 0 )
          {
            Migrate206To208();
          }
        }
        catch (Exception e)
        {
          Log.Error($"Zen.Migrate.Migrate() failed with {e.ToString()}");
        }
        // Save the new version of data
        Log.Debug($"Migration.Migrate() calling To.Save() from this={this}");
        To.Save();
      }
    }
    //--------------------
    // Zen v1.0.0 breaking changes 
    // migration to Zen v2.0.0 breaking changes
    //--------------------
    private void Migrate100To200()
    {
      Log.Debug($"Migration.Migrate100To200() this={this}");
      // Check for Zen 1.0.0 data which requires migration
      // export poetry from game data blob
      string json;
      if (ApplicationHelper.IsDesktop())
      {
        // Desktop builds read the old blob from Settings; other platforms read PlayerPrefs key
        // "game".
        json = Settings.GetString("settings.game");
      }
      else
      {
        json = PlayerPrefs.GetString("game", String.Empty);
      }
      if (!String.IsNullOrEmpty(json))
      {
        Log.Debug($"Migration.Migrate() migrate needed this={this}");
        JsonData gameData = JsonMapper.ToObject(json);
        // This throw, like any parse failure below, propagates to Migrate, which then skips the
        // later steps.
        if (gameData.GetJsonType() == JsonType.None) throw new InvalidOperationException("json string invalid");
        // migrate poetry from game state
        if (gameData.Keys.Contains("poetry"))
        {
          JsonData poetryData = gameData["poetry"];
          var writer = new JsonWriter();
          writer.PrettyPrint = true;
          JsonMapper.ToJson(poetryData, writer);
          // Migrate200To206 later copies this "poetry" key to SettingsKey.Poetry, so the two steps
          // must run in this order.
          Settings.SetString("poetry", writer.ToString());
          Settings.Save();
        }
        else
        {
          Log.Error($"Migration.Migrate() poetry not found, ending migration early");
          Log.Debug($"Migration.Migrate() calling To.Save() from this={this}");
          To.Save();
          // Returning ends only this step. Migrate still runs the later steps and saves To again.
          return;
        }
        // -1 marks an absent value. Only positive level and score values are applied to the
        // campaign below.
        int level = -1;
        if (gameData.Keys.Contains("level"))
        {
          JsonData levelData = gameData["level"];
          if (levelData.Keys.Contains("levelNumber"))
          {
            // levelNumber and score are read as JSON strings and parsed, so these fields must hold
            // numeric text.
            level = Int32.Parse((string)levelData["levelNumber"]);
            if (level > 0)
            {
              Log.Debug($"Migration.Migrate() found levelNumber={level}");
            }
          }            
        }
        int score = -1;
        if (gameData.Keys.Contains("player"))
        {
          JsonData playerData = gameData["player"];
          if (playerData.Keys.Contains("score") && playerData["score"] != null)
          {
            score = Int32.Parse((string)playerData["score"]);
            if (score > 0)
            {
              Log.Debug($"Migration.Migrate() found score={score}");
            }
          }
        }
        // Generate new game data
        GameManager gm = GameManager.Instance;
        // GameManager.Instance must exist here, since it is used without a null check.
        if (gm.Campaign == null)
        {
          gm.Campaign = new MainCampaign();
        }
        bool save = false;
        if (level > 0)
        {
          gm.Campaign.Level.Number = level;
          save = true;
        }
        if (score > 0)
        {
          gm.Campaign.Player.Score = score;
          save = true;
        }
        if (save)
        {
          // The game is saved only when a level or score was carried over, under campaign id "C1".
          gm.CampaignId = "C1";
          gm.Save();
        }

        // Clear the 1.0X application settings
        Settings.SetString("save", "{ }");
        // The "{ }" just written to "save" is not empty, so Migrate200To206 copies it on to
        // "data.save".
        Settings.Save();
      }
      else
      {
        Log.Debug($"Migration.Migrate() no 1.0X data found to migrate");
      }
    }
    //--------------------
    // migration to Zen v2.0.6 breaking changes
    //--------------------
    private void Migrate200To206()
    {
      Log.Debug($"Migration.Migrate200To206() this={this}");
      // Migrate the save settings
      string json = Settings.GetString("save");
      if (json != String.Empty)
      {
        Settings.SetString("data.save", json);
        Settings.Save();
      }
      // Migrate the game settings
      json = Settings.GetString("game");
      if (json != String.Empty)
      {
        Settings.SetString(SettingsKey.Game, json);
        Settings.Save();
      }
      // Migrate the poetry settings
      json = Settings.GetString("poetry");
      if (json != String.Empty)
      {
        Settings.SetString(SettingsKey.Poetry, json);
        Settings.Save();
      }
      string sourceFile = Settings.FilenameFromKey("leaderboards", String.Empty);
      string destinationFile = Settings.FilenameFromKey(SettingsKey.Leaderboards, String.Empty);
      if (Directory.Exists(sourceFile))
      {
        Log.Debug($"Migration.Migrate() moving from source={sourceFile} to destination={destinationFile}");
        // Directory.Move throws if the destination already exists, which ends the chain before
        // Migrate206To208.
        Directory.Move(sourceFile, destinationFile);
      }
      else
      {
        Log.Debug($"Migration.Migrate() source={sourceFile} does not exist");
      }
      sourceFile = Settings.FilenameFromKey("achievements", String.Empty);
      destinationFile = Settings.FilenameFromKey(SettingsKey.Achievements, String.Empty);
      if (Directory.Exists(sourceFile))
      {
        Log.Debug($"Migration.Migrate() moving from source={sourceFile} to destination={destinationFile}");
        Directory.Move(sourceFile, destinationFile);
      }
      else
      {
        Log.Debug($"Migration.Migrate() source={sourceFile} does not exist");
      }
    }
    //--------------------
    // migration to Zen v2.0.8 breaking changes
    //--------------------
    private void Migrate206To208()
    {
      Log.Debug($"Migration.Migrate200To206() this={this}");
      // Migrate the game settings
      string gameJson = Settings.GetString("data.game");
      if (gameJson != String.Empty)
      {
        string saveJson = Settings.GetString("data.save");
        if (saveJson != String.Empty)
        {
          JsonData gameData = JsonMapper.ToObject(gameJson);
          gameData["controller"] = JsonMapper.ToObject(saveJson);
          Settings.SetString(SettingsKey.Game, gameData.ToJson());
          Settings.Save();
        }
      }
    }
  }
}
