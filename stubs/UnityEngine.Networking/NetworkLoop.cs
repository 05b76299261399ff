// Stand-in for UNET's per-frame update (UnityEngine.Networking, Unity engine, not served by any registry): a hidden object that hands received messages to the handlers on the main thread, once a frame.
namespace UnityEngine.Networking
{
	internal class NetworkLoop : MonoBehaviour
	{
		static NetworkLoop instance;

		/// <summary>
		/// Creates the hidden updater unless it is alive; it survives scene loads.
		/// </summary>
		internal static void Ensure()
		{
			if (instance == null)
			{
				var go = new GameObject("UNET") { hideFlags = HideFlags.HideAndDontSave };
				DontDestroyOnLoad(go);
				instance = go.AddComponent<NetworkLoop>();
			}
		}

		void Update()
		{
			NetworkServer.Update();
			NetworkClient.UpdateClients();
		}
	}
}
