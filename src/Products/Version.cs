/*
 * Holds a product's version fields and converts them to and from JSON, storing them either in the
 * application settings under SettingsKey.Version or in a file. Product builds an instance from a
 * text resource through the JSON constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using BRIREVAN.Extensions;
using Object = System.Object;

namespace BRIREVAN.Products
{
  /*! --------------------------------------------------------------
   * Version data for a game product.
   * 
   * ---------------------------------------------------------------*/
  public class Version
  {
    public string label;
    public string version   = "0.0.0";
    public int code         = 1;
    public string build     = "0000000";
    public string unity     = "5.2";
    public string BuildFlags { get { return GetBuildFlags(); } }
    public Version()
    {
    }
    public Version(string json)
    {
      Deserialize(json);
    }
    public string Serialize(bool prettyPrint = true)
    {
      // The current static Product.ProductCode is written along with the fields. Code is written
      // as a string so Deserialize can read every value back as a string.
      var odict = new VersionFields<string, string, string, string, string, string>(
        Product.ProductCode.ToString(),         
        version,
        label,
        code.ToString(),
        build,
        unity      
        );
      var jsonWriter = new JsonWriter();
      jsonWriter.PrettyPrint = prettyPrint;
      jsonWriter.IndentValue = 2;
      JsonMapper.ToJson(odict, jsonWriter);
      return jsonWriter.ToString();
    }
    public bool Deserialize(string json)
    {
      Log.Debug($"Version.Deserialize()");
      bool result = false;
      try
      {
        // The JSON must be an object whose values read as strings. A missing key keeps the current
        // field value, so partial data only overrides what it names.
        Dictionary<string, string> odict = JsonMapper.ToObject<Dictionary<string, string>>(json);
        if (odict.ContainsKey("version"))
        {
          version = odict["version"];
        }
        if (odict.ContainsKey("label"))
        {
          label = odict["label"];
        }
        if (odict.ContainsKey("build")) 
        {
          build = odict["build"];
        }
        if (odict.ContainsKey("code"))
        {
          // A non-numeric code throws here after version, label and build were already assigned. A
          // false result can therefore leave the object partly updated.
          code = Int32.Parse(odict["code"]);
        }
        if (odict.ContainsKey("unity"))
        {
          unity = odict["unity"];
        }
        result = true;
      }
      catch (Exception e)
      {
        Log.Error($"Version.Deserialize() failed with {e.ToString()}");
      }
      return result;
    }
    public void Save()
    {
      Log.Debug($"Version.Save()");
      try
      {
        Settings.SetString(SettingsKey.Version, Serialize());
        Settings.Save();
      }
      catch (Exception e)
      {
        Log.Error($"Version.Save() failed with {e.ToString()}");
      }
    }
    public void Save(string filename)
    {
      Log.Debug($"Version.Save(filename: {filename})");
      try
      {
        string json = Serialize();
        File.WriteAllText(filename, json.StripBlankLines());
      }
      catch (Exception e)
      {
        Log.Error($"Version.Save() failed with {e.ToString()}");
      }
    }
    public void Load()
    {
      Log.Debug($"Version.Load()");
      try
      {
        string json = Settings.GetString(SettingsKey.Version);
        // An absent or empty stored value leaves the defaults in place. The result of Deserialize
        // is not checked, so a parse failure is only logged.
        if (json != String.Empty)
        {
          Deserialize(json);
        }
      }
      catch (Exception e)
      {
        Log.Error($"Version.Load() failed with {e.ToString()}");
      }
    }
    private string GetBuildFlags()
    {
      // Letters come out in a fixed order: D, N and M are always present, F follows D when logging
      // to file, and S ends the list when stats are on. For example, both flags give "DFNMS" and
      // neither gives "DNM".
      List<string> flags = new List<string>();
      flags.Add("D");
      if (ApplicationManager<GameManager>.DebugFlags.HasFlag(DebugFlags.LogToFile))
      {
        flags.Add("F");
      }
      flags.Add("N");
      flags.Add("M");
      if (ApplicationManager<GameManager>.DebugFlags.HasFlag(DebugFlags.Stats))
      {
        flags.Add("S");
      }
      return string.Join(String.Empty, flags.Distinct().ToArray());
    }
    public override string ToString()
    {
      // For example, version "2.0.8", label "beta", code 12, build "abc1234" and unity "5.2" give
      // "2.0.8-beta+12.abc1234.5.2". An empty label drops the "-beta" part.
      string labelSuffix = (String.IsNullOrEmpty(label)) ? string.Empty : "-" + label;
      return $"{version}{labelSuffix}+{code.ToString()}.{build}.{unity}";
    }
  }
}
