/*
 * Serializable set of fourteen colors, number1 to number14, each built from 0-255 channel values
 * with alpha 1; Unity can store and edit them wherever a field of this type is serialized, and
 * these defaults apply otherwise.
 */
using UnityEngine;
using System;

namespace BRIREVAN.Tokens {
  [Serializable]
    public class TokenNumberColors  {
    /// <summary>
    /// The .0f keeps each division in floating point, since Unity's Color takes channels in 0-1;
    /// 243 / 255.0f is about 0.953, while integer 243 / 255 would give 0.
    /// </summary>
    public Color number1 = new Color(243 / 255.0f, 141 / 255.0f, 151 / 255.0f, 1);
    public Color number2 = new Color(244 / 255.0f, 182 / 255.0f, 83 / 255.0f, 1);
    public Color number3 = new Color(230 / 255.0f, 214 / 255.0f, 41 / 255.0f, 1);
    public Color number4 = new Color(134 / 255.0f, 212 / 255.0f, 50 / 255.0f, 1);
    public Color number5 = new Color(91 / 255.0f, 214 / 255.0f, 219 / 255.0f, 1);
    public Color number6 = new Color(151 / 255.0f, 194 / 255.0f, 239 / 255.0f, 1);
    public Color number7 = new Color(197 / 255.0f, 166 / 255.0f, 226 / 255.0f, 1);
    public Color number8 = new Color(131 / 255.0f, 78 / 255.0f, 182 / 255.0f, 1);
    public Color number9 = new Color(68 / 255.0f, 131 / 255.0f, 198 / 255.0f, 1);
    public Color number10 = new Color(23 / 255.0f, 171 / 255.0f, 175 / 255.0f, 1);
    public Color number11 = new Color(95 / 255.0f, 164 / 255.0f, 19 / 255.0f, 1);
    public Color number12 = new Color(191 / 255.0f, 192 / 255.0f, 10 / 255.0f, 1);
    public Color number13 = new Color(222 / 255.0f, 147 / 255.0f, 32 / 255.0f, 1);
    public Color number14 = new Color(229 / 255.0f, 78 / 255.0f, 97 / 255.0f, 1);
  }
}
