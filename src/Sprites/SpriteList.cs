using System.Collections.Generic;
using UnityEngine;

using BRIREVAN.Events;

namespace BRIREVAN.Sprites {
  /// <summary>
  /// Sprite List
  /// </summary>
  public class SpriteList : BehaviourBase { 
    /// <summary>
    /// Sprites
    /// </summary>
    public List<Sprite> sprites;
  }
}
