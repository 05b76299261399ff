/*
 * Ease and duration settings a token uses for Move, Disappear and Restore.
 */
using UnityEngine;

namespace BRIREVAN.Tokens {
  public class TokenAnimations {
    public AutoMotion.EaseType moveEaseType;
    public float moveDuration = 1.0f;
    public AutoMotion.EaseType restoreEaseType;
    public float restoreDuration = 0.3f;
  }
}
