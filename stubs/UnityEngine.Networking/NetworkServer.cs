// Stand-in for UNET's NetworkServer (UnityEngine.Networking, Unity engine, not served by any registry): a TCP listener whose messages reach the handlers on the main thread.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public sealed class NetworkServer
	{
		static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
		static readonly ConcurrentQueue<NetworkMessage> inbox = new ConcurrentQueue<NetworkMessage>();
		static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
		static TcpListener listener;
		static HostTopology topology;
		static int lastConnectionId;

		public static bool active { get; private set; }

		internal static int listenPort { get; private set; }

		public static bool Configure(HostTopology topology)
		{
			NetworkServer.topology = topology;
			return true;
		}

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
		{
			handlers[msgType] = handler;
		}

		/// <summary>
		/// Listens on every local address; false when the port cannot be bound.
		/// </summary>
		public static bool Listen(int serverPort)
		{
			var tcpListener = new TcpListener(IPAddress.Any, serverPort);
			try
			{
				tcpListener.Start();
			}
			catch (SocketException)
			{
				return false;
			}
			listener = tcpListener;
			listenPort = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
			active = true;
			NetworkLoop.Ensure();
			new Thread(() => Accept(tcpListener)) { IsBackground = true, Name = "UNET accept" }.Start();
			return true;
		}

		/// <summary>
		/// A connection beyond the topology's maximum is closed at once.
		/// </summary>
		static void Accept(TcpListener tcpListener)
		{
			while (true)
			{
				TcpClient tcp;
				try
				{
					tcp = tcpListener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				catch (System.ObjectDisposedException)
				{
					return;
				}
				lock (connections)
				{
					if (listener != tcpListener || (topology != null && connections.Count >= topology.MaxDefaultConnections))
					{
						tcp.Close();
						continue;
					}
					var conn = new NetworkConnection(++lastConnectionId, ((IPEndPoint)tcp.Client.RemoteEndPoint).Address.ToString(), tcp, inbox);
					connections.Add(conn);
					conn.Post(MsgType.Connect);
					conn.StartReceiving();
				}
			}
		}

		public static bool SendByChannelToAll(short msgType, MessageBase msg, int channelId)
		{
			bool result = true;
			foreach (var conn in Snapshot())
			{
				result &= conn.SendByChannel(msgType, msg, channelId);
			}
			return result;
		}

		/// <summary>
		/// Closes every connection and forgets the handlers; no Disconnect reaches them.
		/// </summary>
		public static void Shutdown()
		{
			active = false;
			lock (connections)
			{
				listener?.Stop();
				listener = null;
				foreach (var conn in connections)
				{
					conn.Disconnect();
				}
				connections.Clear();
			}
			handlers.Clear();
			inbox.Clear();
		}

		/// <summary>
		/// Hands the received messages to their handlers; run once a frame on the main thread.
		/// </summary>
		public static void Update()
		{
			NetworkMessage msg;
			while (inbox.TryDequeue(out msg))
			{
				if (msg.msgType == MsgType.Disconnect)
				{
					lock (connections)
					{
						connections.Remove(msg.conn);
					}
				}
				NetworkMessageDelegate handler;
				if (handlers.TryGetValue(msg.msgType, out handler))
				{
					handler(msg);
				}
			}
		}

		static List<NetworkConnection> Snapshot()
		{
			lock (connections)
			{
				return new List<NetworkConnection>(connections);
			}
		}
	}
}
