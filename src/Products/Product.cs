/*
 * Holds the active product's configuration and builds its runtime manager objects. Instance lazily
 * loads a Product asset from Resources, or creates an empty one if none is found, so callers
 * always get an object. Settings, version data and migration load on first access from resource
 * paths prefixed by the static ProductCode and stay cached until Reset clears them. Load calls
 * Reset, then instantiates manager prefabs under a parent and keeps references to them, so the
 * next Reset or Load can destroy them.
 */
using UnityEngine;
using System;
using BRIREVAN.Extensions;
using BRIREVAN.Achievements;
using BRIREVAN.Analytics;
using BRIREVAN.Ads;
using BRIREVAN.Audio;
using BRIREVAN.Commands;
using BRIREVAN.Network;
using BRIREVAN.Themes;
using BRIREVAN.Products.Zen;

namespace BRIREVAN.Products
{
  /*! --------------------------------------------------------------
   * The Product class contains information about a project Product.
   * To load a new product, use <code>Product.Instance.Load()</code>.
   * ---------------------------------------------------------------*/
  public class Product : ScriptableObject, IResetable
  {
    #region Fields
    // --------------------------------------------------------------
    // Product asset file
    // --------------------------------------------------------------
    private const string AssetPath = "Assets/Resources";
    private const string AssetName = "Product";
    private const string AssetExtension = ".asset";
    /// <summary>
    /// Static and shared by every Product, so it selects the resource folder for all lookups. After
    /// changing it, call Reset so the cached settings, version and migration are reloaded for the
    /// new code.
    /// </summary>
    public static ProductCode ProductCode = ProductCode.Braletix;
    private ProductSettings productSettings;
    public Theme Theme;
    private Version version;
    private IMigration migration;
    // --------------------------------------------------------------
    // Product prefabs
    // --------------------------------------------------------------
    private static Product instance;
    /// <summary>
    /// Set by Load and passed to every prefab it creates. CreatePrefab picks its own fallback
    /// parent when this is null.
    /// </summary>
    private GameObject parent;
    #endregion
//--------------------------------------------------------------------------
    #region Properties
    // ------------------------------------------------------------
    // ProductCode, ProductSettings, Version, Migration
    // ------------------------------------------------------------
    public ProductSettings ProductSettings
    {
      get { return GetProductSettings(); }
      set { SetProductSettings(value); }
    }
    public Version Version       { get { return GetVersion(); } }
    public IMigration Migration  { get { return GetMigration(); } }
    // ------------------------------------------------------------
    // Prefabs
    // ------------------------------------------------------------
    public AnalyticsManager AnalyticsManager { get; set; }
    public AchievementManager Achievements   { get; set; }
    public NetworkManager NetworkManager     { get; set; }
    public UnityAdManager UnityAds           { get; set; }
    public AudioManager AudioManager         { get; set; }
    public CommandRecorder CommandRecorder   { get; set; }
    // ------------------------------------------------------------
    // Instance
    // ------------------------------------------------------------
    public static Product Instance
    {
      get
      {
        if (instance == null)
        {
          instance = Resources.Load(AssetName) as Product;
          Log.Debug($"Product.Instance.get loaded instance={instance}");
          if (instance == null)
          {
            // No Product asset loaded, load Core product
            instance = ScriptableObject.CreateInstance<Product>();
            Log.Debug($"Product.Instance.get loaded product resource, ID={instance.GetInstanceID()}");
          }
        }
        return instance;
      }
    }
    #endregion
//--------------------------------------------------------------------------
    #region Methods
    public void Load(GameObject parent, ApplicationSettings settings)
    {
      Log.Debug($"Product.Load(parent: {parent}, settings: {settings}), ID={GetInstanceID()}");
      this.parent = parent;
      // Reset first destroys managers from an earlier Load and drops the cached settings. A second
      // Load therefore leaves no duplicate managers, and the flags below come from a fresh
      // settings load.
      Reset();
      // Each prefab named here must exist in the product's folder, because a null result from
      // CreatePrefab is dereferenced at once.
      AudioManager    = CreatePrefab("AudioManager", this.parent).GetComponent<AudioManager>();
      CommandRecorder = CreatePrefab("CommandRecorder", this.parent).GetComponent<CommandRecorder>();
      // Analytics needs both the product flag and the application not disabling it. The other
      // optional managers depend only on productFlags.
      if ( ProductSettings.productFlags.HasFlag(ProductFlags.Analytics) && !settings.AnalyticsDisabled )
      {
        AnalyticsManager = CreatePrefab("Analytics", this.parent).GetComponent<AnalyticsManager>();
      }
      if (ProductSettings.productFlags.HasFlag(ProductFlags.Achievements))
      {
        Achievements = CreatePrefab("Achievements", this.parent).GetComponent<AchievementManager>();
      }
      // No reference is kept to this object, so Reset does not destroy it.
      CreatePrefab("SteamManager", this.parent);
      if (ProductSettings.productFlags.HasFlag(ProductFlags.UnityAds))
      {
        UnityAds = CreatePrefab("UnityAds", this.parent).GetComponent<UnityAdManager>();
      }
      ApplicationHelper.UnloadUnusedAssets();
    }
    public void Reset()
    {
      Log.Debug($"Product.Reset(), ProductCode={ProductCode}, ID={GetInstanceID()}");
      // DestroyPrefab skips null references, so Reset also works before any Load. NetworkManager
      // is destroyed here even though Load never assigns it, so it only matters when set from
      // elsewhere.
      DestroyPrefab(AnalyticsManager);
      DestroyPrefab(Achievements);
      DestroyPrefab(NetworkManager);
      DestroyPrefab(UnityAds);
      DestroyPrefab(AudioManager);
      DestroyPrefab(CommandRecorder);
      // Assigning null through the setter makes the next ProductSettings read load the asset
      // again.
      ProductSettings = null;
      version = null;
      migration = null;
      ApplicationHelper.UnloadUnusedAssets();
    }
    private void DestroyPrefab(MonoBehaviour mb)
    {
      if (mb != null)
      {
        Log.Debug($"Product.DestroyPrefab({mb})");
        Destroy(mb.gameObject);
      }
    }
    public static GameObject CreatePrefab(string name, GameObject parent = null, string folder = null)
    {
      string filename;
      if (string.IsNullOrEmpty(folder))
      {
        // With no folder, the path is the product code plus the name. For example, ProductCode Zen
        // and name "Analytics" give "Zen/Analytics".
        filename = $"{ProductCode.ToString()}/{name}";
      }
      else
      {
        filename = $"{folder}/{name}";
      }
      Log.Debug($"Product.Load() loading asset at {filename}");
      GameObject prefab = (GameObject)Resources.Load(filename);
      if (prefab != null)
      {
        prefab = Instantiate<GameObject>(prefab);
        // Replaces the "(Clone)" suffix that Instantiate adds, so the object carries the plain
        // prefab name.
        prefab.name = name;
        // Parent fallback order is the argument, then the GameManager instance, then an object
        // named "Scene". If none is found, the object stays at the scene root.
        if (parent == null)
        {
          if (GameManager.Instance != null)
          {
            parent = GameManager.Instance.gameObject;
          }
          else
          {
            parent = GameObject.Find("Scene");
          }
        }
        if (parent != null)
        {
          prefab.transform.SetParent(parent.transform, true);
        }
      }
      return prefab;
    }
    protected virtual Version GetVersion()
    {
      // A failed load leaves version null, so each later access tries the resource again and logs
      // another error.
      if (version == null)
      {
        string filename = $"{ProductCode}/Version";
        TextAsset versionAsset = (TextAsset) Resources.Load(filename, typeof(TextAsset));
        if (versionAsset != null)
        {
          version = new Version(versionAsset.text);
        }
        else
        {
          Log.Error($"Product.GetVersion() failed to load version filename={filename}");
        }
      }
      return version;
    }
    protected virtual IMigration GetMigration()
    {
      if (migration == null)
      {
        Log.Debug($"Product.GetMigration() initializing Migration data");
        // Only ProductCode.Zen has its own migration steps; every other code uses the base
        // Migration.
        switch (ProductCode)
        {
          case ProductCode.Zen:
            migration = new Zen.Migration();
            break;
          default:
            migration = new BRIREVAN.Products.Migration();
            break;
        }
      }
      return migration;
    }
    // These getters and setters appear redundant but they allow overriding.
    protected virtual ProductSettings GetProductSettings()
    {
      // Load dereferences this result without a check, so a missing settings asset makes Load
      // throw.
      if (productSettings == null)
      {
        string filename = $"{ProductCode.ToString()}/ProductSettings";
        Log.Debug($"Product.GetProductSettings() load from {filename}");
        productSettings = (ProductSettings)Resources.Load(filename, typeof(ProductSettings));
        if (productSettings == null)
        {
          Log.Error($"Product.GetProductSettings() failed to load from {filename}");
        }
      }
      return productSettings;
    }
    protected virtual void SetProductSettings(ProductSettings value)
    {
      productSettings = value;
    }
    #endregion
    
    #region Overrides
    public override string ToString()
    {
      return $"{base.ToString()}, ProductCode {ProductCode}";
    }
    #endregion
  }
}
