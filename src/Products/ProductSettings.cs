/*
 * Holds per-product identifiers, service keys and feature flags as serialized fields. Product
 * loads it from "<ProductCode>/ProductSettings" and reads its productFlags.
 */
using UnityEngine;

namespace BRIREVAN.Products
{
  /*! --------------------------------------------------------------
   * https://developers.google.com/android/guides/setup
   * https://developer.valvesoftware.com/wiki/Steam_wrapper/API
   * 
   * ---------------------------------------------------------------*/
  public class ProductSettings : BehaviourBase
  {
    public string productName;
    public string bundleIdentifier;
    /// <summary>
    /// Tooltip and Header only change how these fields are shown in the Unity inspector.
    /// </summary>
    [Tooltip("BRIREVAN.example short URL used for sharing on social networks")]
    public string url;
    [Tooltip("BRIREVAN.example short FAQ URL FAQ")]
    public string urlFAQ;
    [Tooltip("BRIREVAN.example short URL level editing FAQ")]
    public string urlLevelEditor;
    [Header("Steamworks")]
    public string steamAppId;
    [Header("Google Play")]
    public string androidApplicationId;
    public string androidPublicLicenseKey;
    [Header("Soomla")]
    public string storeManagerSecretKey;
    [Header("Unity Cloud (Ads, Analytics, ...)")]
    public string cloudProjectId;
    /// <summary>
    /// The defaults turn on Achievements and Analytics only. Product.Load creates the ads manager
    /// only when UnityAds is added to this mask.
    /// </summary>
    [Header("Product Feature Flags")]
    [BitMask(typeof(ProductFlags))]
    public ProductFlags productFlags = ProductFlags.Achievements | ProductFlags.Analytics;
  }
}
