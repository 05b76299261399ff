/*
 * Adds nothing to the base Token; all behaviour is inherited unchanged.
 */
using UnityEngine; // Mathf
using TMPro; // TMP_FontAsset
using BRIREVAN.Colors; // IColorable

namespace BRIREVAN.Tokens.Core
{
    public class Token : BRIREVAN.Tokens.Token
    {
        public Token() : base() { }
    }
}
