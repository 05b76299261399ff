// Stand-in for Unity's legacy networking (UnityEngine.Network, NetworkPlayer; Unity engine, not served by any registry): never started, so no player has connections.
namespace UnityEngine
{
	public struct NetworkPlayer
	{
		int index;

		public override string ToString() { return index.ToString(); }
	}

	public class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }

		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
	}
}
