using System.Collections.Generic;
using UnityEngine;

using BRIREVAN.Events;

namespace BRIREVAN.Sprites {
  /// <summary>
  ///  Sprite Collection
  /// </summary>
  public class SpriteCollection {
    /// <summary>
    /// Constructor
    /// </summary>
    public SpriteCollection() {
      // Starts empty; sprites arrive only through a later Load call.
      this.Sprites = new Dictionary<string, Sprite>();
    }

    /// <summary>
    /// Reads the spriteCollection
    /// </summary>
    /// <param name="sprites"></param>
    public SpriteCollection(List<Sprite> sprites) {
      this.Sprites = new Dictionary<string, Sprite>();
      // The dictionary must exist before Load, since Load writes into it by name.
      Load(sprites);
    }

    /// <summary>
    /// Loads the spriteCollection from the spritesheet
    /// </summary>
    /// <param name="spritesheet"></param>
    public SpriteCollection(string spritesheet) {
      this.Sprites = new Dictionary<string, Sprite>();
      Load(spritesheet);
    }

    /// <summary>
    /// Sprites loaded into this sprite collection
    /// </summary>
    public Dictionary<string, Sprite> Sprites { get; set; }

    /// <summary>
    /// Load all the sprites in the spritesheet
    /// </summary>
    /// <param name="spritesheet"></param>
    public void Load(string spritesheet) {
      // Resources.LoadAll returns an empty array when nothing matches the path, so an unknown
      // sheet leaves the collection unchanged.
      Sprite[] sprites = Resources.LoadAll<Sprite>(spritesheet);
      for (int i = 0; i < sprites.Length; i++) {
        // Sprites are keyed by name, so a later sprite with the same name replaces the earlier
        // one.
        Sprites[sprites[i].name] = sprites[i];
      }
    }

    /// <summary>
    /// Load all the sprites in this sprite list
    /// </summary>
    /// <param name="sprites"></param>
    public void Load(List<Sprite> sprites) {
      foreach (Sprite sprite in sprites) {
        Sprites[sprite.name] = sprite;
      }
    }

    /// <summary>
    /// Load all the spritelists from this game object component list
    /// </summary>
    /// <param name="gameObject"></param>
    public void Load(GameObject gameObject) {
      Log.Debug(string.Format("SpriteCollection.Load({0})", gameObject));

      // GetComponentsInChildren also returns the object's own SpriteList, in hierarchy order, so a
      // child list wins on duplicate names.
      SpriteList[] spriteLists = gameObject.GetComponentsInChildren<SpriteList>();

      foreach (SpriteList spriteList in spriteLists) {
        Load(spriteList.sprites);
        Log.Debug(string.Format("SpriteCollection.Load() adding spriteList={0}", spriteList));
      }
    }

    /// <summary>
    /// Returns a sprite given its name
    /// </summary>
    /// <param name="name">The itemName of the sprite</param>
    public Sprite Sprite(string name) {
      // A missing name logs an error and yields null instead of throwing; callers must check for
      // null.
      if (Sprites.ContainsKey(name)) {
        return Sprites[name];
      }

      Log.Error(string.Format("SpriteCollection.Sprite({0}) sprite name not found", name));
      return null;
    }
  }
}
