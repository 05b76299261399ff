using UnityEngine.Networking;

namespace BRIREVAN.Network.Unity
{
    public class UnityNetworkManager : UnityEngine.Networking.NetworkManager
    {
        public UnityNetworkManager()
        { }

        /// <summary>
        /// Hides the base Awake, so the base setup runs only through the reflection call below.
        /// </summary>
        protected new void Awake()
        {
            Log.Debug("UnityNetworkManager.Awake()");

            // We've already christened our dongDestroyOnLoad instance, adding a parent then flipping it to true
            // makes it throw a warning.

            dontDestroyOnLoad = false;

            // autoCreatePlayer generates Player.local.  Need manual control so player owner prefab can be expressed.

            autoCreatePlayer = false;

            // The version of UNet associated with 5.2 needs this.

            var type = typeof(UnityEngine.Networking.NetworkManager);
            // Invokes the base class's non-public Awake after the flags above are set. The call is
            // skipped if no such method exists.
            var method = type.GetMethod("Awake", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (method != null)
            {
                method.Invoke(this, null);
            }
        }
    }
}
