// Stand-in for UNET's NetworkConnection, ConnectionConfig and HostTopology (UnityEngine.Networking, Unity engine, not served by any registry): one TCP connection carrying length-prefixed messages.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
	public enum QosType
	{
		Reliable,
		Unreliable,
		ReliableFragmented
	}

	/// <summary>
	/// Channels are only counted for their index: TCP delivers every channel reliably and in order.
	/// </summary>
	public class ConnectionConfig
	{
		byte channelCount;

		public byte AddChannel(QosType value)
		{
			return channelCount++;
		}
	}

	/// <summary>
	/// Only the connection limit is used; every channel goes the same way.
	/// </summary>
	public class HostTopology
	{
		public int MaxDefaultConnections { get; private set; }

		public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
		{
			MaxDefaultConnections = maxDefaultConnections;
		}
	}

	/// <summary>
	/// A frame on the wire is a 4-byte length, then the 2-byte message type and the payload, all
	/// little-endian. Received messages wait in the owner's queue for the main thread.
	/// </summary>
	public class NetworkConnection
	{
		public int connectionId;
		public string address;

		readonly TcpClient tcp;
		readonly NetworkStream stream;
		readonly ConcurrentQueue<NetworkMessage> inbox;
		readonly object sendLock = new object();
		volatile bool closed;

		internal NetworkConnection(int connectionId, string address, TcpClient tcp, ConcurrentQueue<NetworkMessage> inbox)
		{
			this.connectionId = connectionId;
			this.address = address;
			this.tcp = tcp;
			this.inbox = inbox;
			if (tcp != null)
			{
				stream = tcp.GetStream();
			}
			else
			{
				closed = true;
			}
		}

		internal void Post(short msgType)
		{
			inbox.Enqueue(new NetworkMessage { msgType = msgType, conn = this });
		}

		internal void StartReceiving()
		{
			new Thread(Receive) { IsBackground = true, Name = "UNET receive " + connectionId }.Start();
		}

		/// <summary>
		/// Ends with one Disconnect message when the other side goes away, none when this side
		/// closed the connection.
		/// </summary>
		void Receive()
		{
			var header = new byte[4];
			try
			{
				while (true)
				{
					stream.ReadExactly(header, 0, 4);
					int length = BinaryPrimitives.ReadInt32LittleEndian(header);
					if (length < 2)
					{
						throw new InvalidDataException("UNET frame of " + length + " bytes");
					}
					var frame = new byte[length];
					stream.ReadExactly(frame, 0, length);
					var payload = new byte[length - 2];
					Array.Copy(frame, 2, payload, 0, payload.Length);
					inbox.Enqueue(new NetworkMessage { msgType = BinaryPrimitives.ReadInt16LittleEndian(frame), conn = this, payload = payload });
				}
			}
			catch (Exception)
			{
			}
			if (!closed)
			{
				closed = true;
				tcp.Close();
				Post(MsgType.Disconnect);
			}
		}

		/// <summary>
		/// Every channel is the same TCP stream.
		/// </summary>
		public virtual bool SendByChannel(short msgType, MessageBase msg, int channelId)
		{
			if (closed)
			{
				return false;
			}
			var writer = new NetworkWriter();
			msg.Serialize(writer);
			byte[] payload = writer.ToArray();
			var frame = new byte[6 + payload.Length];
			BinaryPrimitives.WriteInt32LittleEndian(frame, 2 + payload.Length);
			BinaryPrimitives.WriteInt16LittleEndian(frame.AsSpan(4), msgType);
			payload.CopyTo(frame, 6);
			try
			{
				lock (sendLock)
				{
					stream.Write(frame, 0, frame.Length);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void Disconnect()
		{
			if (!closed)
			{
				closed = true;
				tcp.Close();
			}
		}

		public override string ToString()
		{
			return string.Format("connectionId: {0} address: {1} isConnected: {2}", connectionId, address, !closed);
		}
	}
}
