/*
 * Serializable colors per flavor, which Token.GetColor picks by Flavor, keeping the sprite's alpha
 * instead of the alpha given here.
 */
using UnityEngine;
using System;

namespace BRIREVAN.Tokens {
  [Serializable]
    public class TokenFlavorColors  {
    public Color circle = new Color(205/255.0f, 143/255.0f, 4/255.0f, 1);
    public Color square = new Color(110/255.0f, 140/255.0f, 37/255.0f, 1);
    public Color triangle = new Color(130/255.0f, 61/255.0f, 190/255.0f, 1);
    public Color none = new Color(255/255.0f, 255/255.0f, 255/255.0f, 1);
  }
}
