// Stand-in for UNET's NetworkClient and ClientScene (UnityEngine.Networking, Unity engine, not served by any registry): a TCP connection to a NetworkServer whose messages reach the handlers on the main thread.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class NetworkClient
	{
		static readonly List<NetworkClient> clients = new List<NetworkClient>();

		readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		readonly ConcurrentQueue<NetworkMessage> inbox = new ConcurrentQueue<NetworkMessage>();
		/// <summary>
		/// Counts Connect and Disconnect calls, so a connect that completes after a newer call is
		/// dropped.
		/// </summary>
		volatile int attempt;

		public NetworkClient()
		{
			clients.Add(this);
		}

		public static List<NetworkClient> allClients { get { return clients; } }

		public NetworkConnection connection { get; private set; }

		/// <summary>
		/// Set when the Connect message is handed out, cleared by Disconnect.
		/// </summary>
		public bool isConnected { get; private set; }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			handlers[msgType] = handler;
		}

		/// <summary>
		/// A client has the one connection; nothing in the topology changes it.
		/// </summary>
		public bool Configure(HostTopology topology)
		{
			return true;
		}

		/// <summary>
		/// Connects in the background; the outcome arrives as a Connect or a Disconnect message.
		/// </summary>
		public void Connect(string serverIp, int serverPort)
		{
			NetworkLoop.Ensure();
			int current = ++attempt;
			Task.Run(() => {
				var tcp = new TcpClient();
				try
				{
					tcp.Connect(serverIp, serverPort);
				}
				catch (SocketException)
				{
					tcp.Dispose();
					if (current == attempt)
					{
						new NetworkConnection(1, serverIp, null, inbox).Post(MsgType.Disconnect);
					}
					return;
				}
				Attach(tcp, serverIp, current);
			});
		}

		/// <summary>
		/// Joins the server this process runs, over loopback, before returning.
		/// </summary>
		internal void ConnectLocal(int serverPort)
		{
			NetworkLoop.Ensure();
			int current = ++attempt;
			var tcp = new TcpClient();
			tcp.Connect(IPAddress.Loopback, serverPort);
			isConnected = true;
			Attach(tcp, IPAddress.Loopback.ToString(), current);
		}

		void Attach(TcpClient tcp, string address, int current)
		{
			if (current != attempt)
			{
				tcp.Close();
				return;
			}
			var conn = new NetworkConnection(1, address, tcp, inbox);
			connection = conn;
			conn.Post(MsgType.Connect);
			conn.StartReceiving();
		}

		public bool SendByChannel(short msgType, MessageBase msg, int channelId)
		{
			return isConnected && connection.SendByChannel(msgType, msg, channelId);
		}

		/// <summary>
		/// Messages not yet handed out are dropped, and no Disconnect message follows.
		/// </summary>
		public void Disconnect()
		{
			attempt++;
			isConnected = false;
			connection?.Disconnect();
			inbox.Clear();
		}

		public void Shutdown()
		{
			Disconnect();
			handlers.Clear();
			clients.Remove(this);
		}

		void Update()
		{
			NetworkMessage msg;
			while (inbox.TryDequeue(out msg))
			{
				if (msg.msgType == MsgType.Connect)
				{
					isConnected = true;
				}
				else if (msg.msgType == MsgType.Disconnect)
				{
					isConnected = false;
				}
				NetworkMessageDelegate handler;
				if (handlers.TryGetValue(msg.msgType, out handler))
				{
					handler(msg);
				}
			}
		}

		/// <summary>
		/// Hands every client's received messages to its handlers; run once a frame on the main
		/// thread.
		/// </summary>
		public static void UpdateClients()
		{
			foreach (var client in clients.ToArray())
			{
				client.Update();
			}
		}
	}

	public class ClientScene
	{
		/// <summary>
		/// A client of the server this process is running, already connected on return.
		/// </summary>
		public static NetworkClient ConnectLocalServer()
		{
			var client = new NetworkClient();
			client.ConnectLocal(NetworkServer.listenPort);
			return client;
		}
	}
}
