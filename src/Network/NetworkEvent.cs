using FullSerializer;

namespace BRIREVAN.Network
{
	/// <summary>
	/// Base of the events that cross the wire. Client and Server serialize them as NetworkEvent
	/// and read the concrete event back, so only members marked [fsProperty] are sent.
	/// </summary>
	[fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
	public class NetworkEvent : BRIREVAN.Events.Event
	{
		/// <summary>
		/// The sender: the participant id set by the client, replaced on the server by the
		/// connection id the message arrived on.
		/// </summary>
		[fsProperty]
		public string From { get; set; }

		public override string ToString()
		{
			return string.Format("{0}, From {1}", base.ToString(), From);
		}
	}
}
