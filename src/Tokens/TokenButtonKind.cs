/*
 * Raises a game editor event carrying this button's kind, flavor and number together whenever
 * OnTokenKindChange is called.
 */
using BRIREVAN.Events.GameEditor;
using UnityEngine;

namespace BRIREVAN.Tokens {
  public class TokenButtonKind : BehaviourBase {
    public TokenKind kind;
    public TokenFlavor flavor;
    public int number;
    protected virtual void Awake() {
      Log.Debug($"TokenButtonKind.Awake()");
    }
    public void OnTokenKindChange() {
      Log.Debug($"TokenButtonKind.OnTokenKindChange()");
      // A new event object is built on each call.
      Events.Raise(new GameEditorTokenKindChangeEvent() { Kind = kind, Flavor = flavor, Number = number });
    }
  }
}
