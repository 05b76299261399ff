// Stand-in for UNET's messages (UnityEngine.Networking, Unity engine, not served by any registry): MsgType, NetworkMessage, MessageBase and the byte-buffer NetworkWriter/NetworkReader.
using System;
using System.IO;
using System.Reflection;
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

		public override string ToString()
		{
			return string.Format("msgType {0}, conn {1}, payload {2} bytes", msgType, conn, payload.Length);
		}
	}

	/// <summary>
	/// By default a message is its public fields of primitive or string type, in declaration order.
	/// </summary>
	public abstract class MessageBase
	{
		public virtual void Serialize(NetworkWriter writer)
		{
			foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				writer.WriteValue(field.FieldType, field.GetValue(this));
			}
		}

		public virtual void Deserialize(NetworkReader reader)
		{
			foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				field.SetValue(this, reader.ReadValue(field.FieldType));
			}
		}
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
		public void Write(bool value) { writer.Write(value); }
		public void Write(byte value) { writer.Write(value); }
		public void Write(short value) { writer.Write(value); }
		public void Write(int value) { writer.Write(value); }
		public void Write(long value) { writer.Write(value); }
		public void Write(float value) { writer.Write(value); }
		public void Write(double value) { writer.Write(value); }

		public byte[] ToArray()
		{
			writer.Flush();
			return stream.ToArray();
		}

		internal void WriteValue(Type type, object value)
		{
			if (type == typeof(string)) Write((string)value);
			else if (type == typeof(bool)) Write((bool)value);
			else if (type == typeof(byte)) Write((byte)value);
			else if (type == typeof(short)) Write((short)value);
			else if (type == typeof(int)) Write((int)value);
			else if (type == typeof(long)) Write((long)value);
			else if (type == typeof(float)) Write((float)value);
			else if (type == typeof(double)) Write((double)value);
			else throw new NotSupportedException("NetworkWriter cannot write a field of type " + type);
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
		public bool ReadBoolean() { return reader.ReadBoolean(); }
		public byte ReadByte() { return reader.ReadByte(); }
		public short ReadInt16() { return reader.ReadInt16(); }
		public int ReadInt32() { return reader.ReadInt32(); }
		public long ReadInt64() { return reader.ReadInt64(); }
		public float ReadSingle() { return reader.ReadSingle(); }
		public double ReadDouble() { return reader.ReadDouble(); }

		internal object ReadValue(Type type)
		{
			if (type == typeof(string)) return ReadString();
			if (type == typeof(bool)) return ReadBoolean();
			if (type == typeof(byte)) return ReadByte();
			if (type == typeof(short)) return ReadInt16();
			if (type == typeof(int)) return ReadInt32();
			if (type == typeof(long)) return ReadInt64();
			if (type == typeof(float)) return ReadSingle();
			if (type == typeof(double)) return ReadDouble();
			throw new NotSupportedException("NetworkReader cannot read a field of type " + type);
		}
	}
}
