using BRIREVAN.Events;
using BRIREVAN.Extensions;
using UnityEngine;

namespace BRIREVAN.UI
{
    /// <summary>
    /// Enable or Disable a MonoBehaviour based on the current platform
    /// </summary>
	public class BehaviourPlatformController : BehaviourBase
    {
        #region Public Fields (3) 

        /// <summary>
        /// The MonoBehaviour to manage when the current platform is not in the platformsExcluded flags
        /// </summary>
        public MonoBehaviour behaviour;

        /// <summary>
        /// Excluded platforms. Disables the MonoBehaviour if the current platform is one of these
        /// </summary>
        [BitMask(typeof(PlatformFlags))]
        public PlatformFlags platformsExcluded;

        #endregion Public Fields 

        #region Private Methods (1) 

        /// <summary>
        /// This runs once, in Awake, so changing platformsExcluded afterwards has no effect. Only
        /// the Standalone and StandaloneWin flags are read: if either is set the behaviour is
        /// disabled, otherwise it is enabled.
        /// </summary>
        private void Awake()
        {
            Log.Debug(string.Format("BehaviourPlatformController.Awake()"));
            bool isExcluded = false;
            isExcluded |= platformsExcluded.HasFlag(PlatformFlags.Standalone);
            isExcluded |= platformsExcluded.HasFlag(PlatformFlags.StandaloneWin);

            // A null behaviour is only logged and nothing is toggled.
            if (behaviour != null)
            {
                Log.Debug(string.Format("BehaviourPlatformController.Awake() seting behaviour={0}, excluded={1}", behaviour, isExcluded));
                behaviour.enabled = !isExcluded;
            }
            else
            {
                Log.Error(string.Format("BehaviourPlatformController.Awake() behaviour is null"));
            }
        }
        #endregion Private Methods 
    }
}
