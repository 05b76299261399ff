using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BRIREVAN.Sprites {
  /// <summary>
  /// Sprite IO
  /// </summary>
  public static class SpriteIO {
    /// <summary>
    /// Loads a given texture from file and converts it to a sprite for use in UI elements.
    /// </summary>
    /// <param name="path">Path to the image file.</param>
    /// <param name="pixelsPerUnit">Pixels to Units</param>
    public static Sprite LoadSprite(string path, float pixelsPerUnit = 200f) {
      // Returns null when the file is missing or cannot be decoded, because each step passes null
      // along.
      Log.Debug(string.Format("SpriteIO.LoadSprite(path: {0}, pixelsPerUnit: {1})", path, pixelsPerUnit));
      Texture2D spriteTexture = LoadTexture(path);
      return TextureToSprite(spriteTexture, pixelsPerUnit);
    }

    /// <summary>
    /// Converts a given Texture2D to a Sprite element for use in UI.
    /// </summary>
    /// <param name="texture">Texture to convert.</param>
    /// <param name="pixelsPerUnit">Pixels to Units</param>
    public static Sprite TextureToSprite(Texture2D texture, float pixelsPerUnit = 200f) {
      Log.Debug(string.Format("SpriteIO.TextureToSprite(texture: {0}, pixelsPerUnit: {1})", texture, pixelsPerUnit));

      Sprite newSprite = null;
      if (texture != null) {

        Log.Debug(string.Format("SpriteIO.LoadSprite() creating sprite texture.width {0}, texture.height {1}", texture.width, texture.height));
        // The rect covers the whole texture and the pivot is its centre; at 200 pixels per unit a
        // 400x200 image spans 2x1 units.
        newSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), pixelsPerUnit);
      }
      return newSprite;
    }

    /// <summary>
    /// Loads a Texture2D File from file from the specified path, or returns Null if none was found.
    /// </summary>
    /// <param name="path">Path to the image file</param>
    public static Texture2D LoadTexture(string path) {
      Log.Debug(string.Format("SpriteIO.LoadTexture(path: {0})", path));
      // A missing file gives null, not an exception.
      if (File.Exists(path)) {
        var fileData = File.ReadAllBytes(path);
        // The 2x2 size is only a starting size; LoadImage resizes the texture to the decoded
        // image.
        var tex = new Texture2D(2, 2);
        if (tex.LoadImage(fileData)) {
          return tex;
        }
      } 
      return null;
    }

    /// <summary>
    /// List all the file paths of texture (PNG or JPG) files in a path 
    /// </summary>
    /// <param name="path">Path to the image folder</param>
    public static List<string> TextureFilenames(string path, SearchOption searchOption = SearchOption.TopDirectoryOnly) {
      Log.Debug(string.Format("SpriteIO.LoadTexture(path: {0}, searchOption: {1})", path, searchOption));
      // The extension match ignores case, so ".PNG" and ".Jpg" are included; Directory.GetFiles
      // throws when the folder does not exist.
      return Directory.GetFiles(path, "*.*", searchOption).Where
      (
        (s => s.EndsWith(".jpg", System.StringComparison.OrdinalIgnoreCase) || s.EndsWith(".png", System.StringComparison.OrdinalIgnoreCase))
      ).ToList();
    }
  }
}
