// Stand-in for Steamworks.NET's SteamAPI and client helpers (Valve's Steam client, not served by any registry): a local, in-memory Steam client that did not launch this game.
using System;
using System.IO;
using System.Text;

namespace Steamworks
{
	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	/// <summary>
	/// The stand-in answers interface calls whether or not Init ran: the program runs here without
	/// SteamManager (its launch check refuses), and the Steam calls outside that manager's guard
	/// (an earned achievement) go to this in-memory client.
	/// </summary>
	public static class SteamAPI
	{
		internal static AppId_t appId;

		/// <summary>
		/// This client did not start the game, so it always asks for a relaunch through Steam.
		/// </summary>
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
		{
			return true;
		}

		/// <summary>
		/// The app id comes from steam_appid.txt in the working folder, as for a game started outside
		/// Steam; without it the id stays 0.
		/// </summary>
		public static bool Init()
		{
			uint id = 0;
			if (File.Exists("steam_appid.txt"))
			{
				uint.TryParse(File.ReadAllText("steam_appid.txt").Trim(), out id);
			}
			appId = new AppId_t(id);
			return true;
		}

		/// <summary>
		/// Delivers the results queued since the last call to their Callback and CallResult objects.
		/// </summary>
		public static void RunCallbacks()
		{
			CallbackDispatcher.Run();
		}

		/// <summary>
		/// Pending results are dropped; stats, boards and files stay, as they live on the Steam side.
		/// </summary>
		public static void Shutdown()
		{
			CallbackDispatcher.Clear();
		}
	}

	public static class Packsize
	{
		public static bool Test()
		{
			return true;
		}
	}

	public static class DllCheck
	{
		public static bool Test()
		{
			return true;
		}
	}

	public static class SteamClient
	{
		/// <summary>
		/// This client raises no warnings, so the hook is never called.
		/// </summary>
		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
		{
		}
	}

	public static class SteamUser
	{
		/// <summary>
		/// The one local account is logged on while the API is up.
		/// </summary>
		public static bool BLoggedOn()
		{
			return true;
		}

		internal static readonly CSteamID localUser = new CSteamID(76561197960265729UL);
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID()
		{
			return SteamAPI.appId;
		}
	}

	public static class SteamFriends
	{
		/// <summary>
		/// The local account's persona is the system user name; other ids are unknown here.
		/// </summary>
		public static string GetFriendPersonaName(CSteamID steamIDFriend)
		{
			return steamIDFriend.m_SteamID == SteamUser.localUser.m_SteamID ? Environment.UserName : string.Empty;
		}
	}
}
