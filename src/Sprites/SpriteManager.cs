using UnityEngine;

using BRIREVAN.Events;
using BRIREVAN.Products;

namespace BRIREVAN.Sprites {
  /// <summary>
  /// Sprite Manager
  /// </summary>
  public class SpriteManager : BehaviourBase {
    /// <summary>
    /// Private reference to Singleton Instance
    /// </summary>
    private static SpriteManager instance = null;

    /// <summary>
    /// Singleton Instance
    /// </summary>
    public static SpriteManager Instance {
      get {
        // Instance required for the first time, we look for it
        if (instance == null) {

          Log.Debug(string.Format("SpriteManager.Instance.get looking for object"));

          // Reuses a manager already in the scene before creating one from a prefab.
          instance = (SpriteManager)FindObjectOfType(typeof(SpriteManager));
          // Object not found, we create a temporary one 
          if (instance == null) {

            Log.Debug(string.Format("SpriteManager.Instance.get object not found, loading from resources"));
            // Assumes the "SpriteManager" prefab carries a SpriteManager component; otherwise
            // GetComponent returns null and the next access retries.
            instance = Product.CreatePrefab("SpriteManager", null, null).GetComponent<SpriteManager>();
          }
        }
        return instance;
      }
    }

    /// <summary>
    /// Sprite collection
    /// </summary>
    private SpriteCollection spriteCollection;

    /// <summary>
    /// Sprite
    /// </summary>
    /// <param name="name"></param>
    public Sprite Sprite(string name) {
      // The collection is built lazily on first lookup from the SpriteList components under this
      // object; lists added afterwards are not seen.
      if (spriteCollection == null) { 
        spriteCollection = new SpriteCollection();
        spriteCollection.Load(gameObject);
      }
      return spriteCollection.Sprite(name);
    }

    /// <summary>
    /// Checks if this sprite exists
    /// </summary>
    /// <param name="name"></param>
    public bool HasSprite(string name) {
      if (spriteCollection == null) {
        spriteCollection = new SpriteCollection();
        spriteCollection.Load(gameObject);
      }
      // Lets callers test for a name without triggering the error log that Sprite writes for a
      // miss.
      return spriteCollection.Sprites.ContainsKey(name);
    }

    #region MonoBehaviour Functions

    #region MonoBehaviour

    protected virtual void OnDestroy() {
      // Clearing the static reference makes the next Instance access search or create again rather
      // than return a destroyed object.
      instance = null;
    }

    /// <summary>
    /// On application quit
    /// </summary>
    public virtual void OnApplicationQuit() {
      instance = null;
    }

    #endregion
    #endregion
  }
}
