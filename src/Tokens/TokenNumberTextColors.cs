/*
 * Serializable text colors for numbers 1 to 14, matching TokenNumberColors entry for entry:
 * numbers 1 to 7 share one near-black and 8 to 14 share one light gray, all with alpha 1.
 */
using UnityEngine;
using System;

namespace BRIREVAN.Tokens {
  [Serializable]
    public class TokenNumberTextColors  {
    /// <summary>
    /// 17 / 255.0f is about 0.067 and 6 / 255.0f about 0.024, so red sits slightly above green and
    /// blue.
    /// </summary>
    public Color number1 = new Color(17 / 255.0f, 6 / 255.0f, 6 / 255.0f, 1);
    public Color number2 = new Color(17 / 255.0f, 6 / 255.0f, 6 / 255.0f, 1);
    public Color number3 = new Color(17 / 255.0f, 6 / 255.0f, 6 / 255.0f, 1);
    public Color number4 = new Color(17 / 255.0f, 6 / 255.0f, 6 / 255.0f, 1);
    public Color number5 = new Color(17 / 255.0f, 6 / 255.0f, 6 / 255.0f, 1);
    public Color number6 = new Color(17 / 255.0f, 6 / 255.0f, 6 / 255.0f, 1);
    public Color number7 = new Color(17 / 255.0f, 6 / 255.0f, 6 / 255.0f, 1);
    /// <summary>
    /// From here on every channel is 235 / 255.0f, about 0.92.
    /// </summary>
    public Color number8 = new Color(235 / 255.0f, 235 / 255.0f, 235 / 255.0f, 1);
    public Color number9 = new Color(235 / 255.0f, 235 / 255.0f, 235 / 255.0f, 1);
    public Color number10 = new Color(235 / 255.0f, 235 / 255.0f, 235 / 255.0f, 1);
    public Color number11 = new Color(235 / 255.0f, 235 / 255.0f, 235 / 255.0f, 1);
    public Color number12 = new Color(235 / 255.0f, 235 / 255.0f, 235 / 255.0f, 1);
    public Color number13 = new Color(235 / 255.0f, 235 / 255.0f, 235 / 255.0f, 1);
    public Color number14 = new Color(235 / 255.0f, 235 / 255.0f, 235 / 255.0f, 1);
  }
}
