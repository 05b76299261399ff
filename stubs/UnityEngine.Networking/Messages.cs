// Stand-in for UNET's messages (UnityEngine.Networking, Unity engine, not served by any registry): MsgType, NetworkMessage, MessageBase and the byte-buffer NetworkWriter/NetworkReader (strings only: the one message the game sends is a string).
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

	/// <summary>
	/// Built-in message ids; the game's own ids start above them.
	/// </summary>
	public class MsgType
	{
		public const short Connect = 32;
		public const short Disconnect = 33;
		public const short Error = 34;
	}

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		internal byte[] payload = new byte[0];

		/// <summary>
		/// Reads the payload from its start into a new message.
		/// </summary>
		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			var msg = new TMsg();
			msg.Deserialize(new NetworkReader(payload));
			return msg;
		}
	}

	/// <summary>
	/// A message writes and reads its own fields.
	/// </summary>
	public abstract class MessageBase
	{
		public virtual void Serialize(NetworkWriter writer) { }

		public virtual void Deserialize(NetworkReader reader) { }
	}

	public class NetworkWriter
	{
		readonly MemoryStream stream = new MemoryStream();
		readonly BinaryWriter writer;

		public NetworkWriter()
		{
			writer = new BinaryWriter(stream, Encoding.UTF8);
		}

		/// <summary>
		/// A null string is written as an empty one.
		/// </summary>
		public void Write(string value) { writer.Write(value ?? string.Empty); }

		internal byte[] ToArray()
		{
			writer.Flush();
			return stream.ToArray();
		}
	}

	public class NetworkReader
	{
		readonly BinaryReader reader;

		public NetworkReader(byte[] buffer)
		{
			reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8);
		}

		public string ReadString() { return reader.ReadString(); }
	}
}
