using FullSerializer;

namespace BRIREVAN.Network
{
	/// <summary>
	/// Raised locally by the client once its connection to the server is up.
	/// </summary>
	public class NetworkConnectedEvent : NetworkEvent { }

	/// <summary>
	/// Raised locally by the client when its connection ends, once per client.
	/// </summary>
	public class NetworkDisconnectedEvent : NetworkEvent { }

	/// <summary>
	/// Sent by the server to every client when a connection arrives.
	/// </summary>
	public class NetworkParticipantConnectedEvent : NetworkEvent
	{
		[fsProperty]
		public string ConnectionId { get; set; }

		[fsProperty]
		public string Address { get; set; }

		[fsProperty]
		public string PlayerId { get; set; }

		public override string ToString()
		{
			return string.Format("{0}, ConnectionId {1}, Address {2}, PlayerId {3}", base.ToString(), ConnectionId, Address, PlayerId);
		}
	}

	/// <summary>
	/// Sent by the server to every client when a connection ends.
	/// </summary>
	public class NetworkParticipantDisconnectedEvent : NetworkEvent
	{
		[fsProperty]
		public string ConnectionId { get; set; }

		[fsProperty]
		public string PlayerId { get; set; }

		public override string ToString()
		{
			return string.Format("{0}, ConnectionId {1}, PlayerId {2}", base.ToString(), ConnectionId, PlayerId);
		}
	}

	/// <summary>
	/// Raised locally once a participant joins the controller's list.
	/// </summary>
	public class NetworkParticipantAddedEvent : NetworkEvent
	{
		[fsProperty]
		public string ParticipantId { get; set; }

		public override string ToString()
		{
			return string.Format("{0}, ParticipantId {1}", base.ToString(), ParticipantId);
		}
	}

	/// <summary>
	/// Raised locally once a participant leaves the controller's list.
	/// </summary>
	public class NetworkParticipantRemovedEvent : NetworkEvent
	{
		[fsProperty]
		public string ParticipantId { get; set; }

		public override string ToString()
		{
			return string.Format("{0}, ParticipantId {1}", base.ToString(), ParticipantId);
		}
	}

	/// <summary>
	/// Sent to the server when a participant has resolved a move; CRC is the checksum of its game
	/// snapshot, which the server compares with its own.
	/// </summary>
	public class NetworkParticipantReadyEvent : NetworkEvent
	{
		[fsProperty]
		public int CRC { get; set; }

		public override string ToString()
		{
			return string.Format("{0}, CRC {1}", base.ToString(), CRC);
		}
	}

	/// <summary>
	/// Raised locally whenever the campaign's network state changes.
	/// </summary>
	public class NetworkParticipantStateEvent : NetworkEvent
	{
		[fsProperty]
		public NetworkParticipantState State { get; set; }

		public override string ToString()
		{
			return string.Format("{0}, State {1}", base.ToString(), State);
		}
	}

	/// <summary>
	/// Sent by the server with its game snapshot, which the clients load.
	/// </summary>
	public class NetworkSyncEvent : NetworkEvent
	{
		[fsProperty]
		public string Snapshot { get; set; }

		public override string ToString()
		{
			return string.Format("{0}, Snapshot.Length {1}", base.ToString(), Snapshot != null ? Snapshot.Length : 0);
		}
	}

	/// <summary>
	/// Sent by the server once every participant is ready, so the next move may start.
	/// </summary>
	public class NetworkMoveStartEvent : NetworkEvent { }

	/// <summary>
	/// A move made by the owner of PlayerId, sent to the server, which routes it to the board that
	/// owns the player.
	/// </summary>
	public class NetworkMoveEvent : NetworkEvent
	{
		[fsProperty]
		public string PlayerId { get; set; }

		[fsProperty]
		public Coordinate MoveFrom { get; set; }

		[fsProperty]
		public Coordinate MoveTo { get; set; }

		public override string ToString()
		{
			return string.Format("{0}, PlayerId {1}, MoveFrom {2}, MoveTo {3}", base.ToString(), PlayerId, MoveFrom, MoveTo);
		}
	}
}
