/*
 * Networking contract: enums for the node's mode, its connection state and each participant's
 * state, plus a controller that starts a server or client, tracks participants and sends
 * NetworkEvent messages. The controller also handles events, because INetworkController extends
 * IEventHandler.
 */
using BRIREVAN.Events;
using System.Collections.Generic;

namespace BRIREVAN.Network
{
	public enum NetworkMode
	{
		None = 0,
		Server = 100,
		Client = 200
	}

	public enum NetworkState
	{
		None = 0,
		Connecting = 100,
		Connected = 300,
		Disconnected = 1000
	}

	public enum NetworkParticipantState
	{
		New = 0,
		Disconnected = 100,
		Loading = 200,
		Syncing = 300,
		Waiting = 400,
		Ready = 500
	}

	public interface INetworkController : IEventHandler
	{
		string ServerAddress { get; set; }
		int Port { get; set; }
		int MaxConnections { get; set; }
		string Password { get; set; }
		NetworkState State { get; }
		NetworkParticipant Participant { get; set; }
		List<NetworkParticipant> Participants { get; set; }

		NetworkParticipant FindParticipant(string id);

		void Initialize();

		void StartServer();

		void StartClient();

		void Disconnect();

		void SendToServer(NetworkEvent e);
		/// <summary>
		/// The participant argument is optional and defaults to null.
		/// </summary>
		void SendToParticipant(NetworkEvent e, NetworkParticipant participant = null);

		/// <summary>
		/// IsClient and IsServer are read-only properties.
		/// </summary>
		bool IsClient { get;  }
		bool IsServer { get; }
	}
}
