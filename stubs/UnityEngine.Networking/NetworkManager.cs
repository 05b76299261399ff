// Stand-in for UNET's NetworkManager and NetworkManagerHUD (UnityEngine.Networking, Unity engine, not served by any registry): settings holders; the game drives NetworkServer and NetworkClient itself.
namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public string networkAddress { get; set; } = "localhost";
		public int networkPort { get; set; } = 7777;
		public bool dontDestroyOnLoad { get; set; } = true;
		public bool autoCreatePlayer { get; set; } = true;
	}

	/// <summary>
	/// Draws nothing here; showGUI is only held.
	/// </summary>
	public class NetworkManagerHUD : MonoBehaviour
	{
		public bool showGUI = true;
	}
}
