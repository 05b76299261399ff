/*
 * Raises a game editor event carrying the flavor set on this button whenever OnTokenFlavorChange
 * is called.
 */
using BRIREVAN.Events.GameEditor;
using UnityEngine;

namespace BRIREVAN.Tokens {
  public class TokenButtonFlavor : BehaviourBase {
    public TokenFlavor flavor;
    public void OnTokenFlavorChange() {
      Log.Debug($"TokenButtonFlavor.OnTokenFlavorChange()");
      Events.Raise(new GameEditorTokenFlavorChangeEvent() { Flavor = flavor });
    }
  }
}
