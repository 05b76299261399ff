// Stand-in for Steamworks.NET's SteamAPI and client helpers (Valve's Steam client, not served by any registry): a local, in-memory Steam client that did not launch this game.
// Before Init (and after Shutdown) it answers as a client the game is not connected to: it records nothing and returns false, empty or an invalid call.
using System;
using System.IO;
using System.Text;

namespace Steamworks
{
	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	public static class SteamAPI
	{
		internal static AppId_t appId;
		internal static bool initialized;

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
			initialized = true;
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
		/// Pending results are dropped, and with them what this client held: it has no Steam
		/// servers behind it, so its stats, boards and files live as long as the API.
		/// </summary>
		public static void Shutdown()
		{
			initialized = false;
			CallbackDispatcher.Clear();
			SteamUserStats.Clear();
			SteamRemoteStorage.Clear();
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
			return SteamAPI.initialized;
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
			return SteamAPI.initialized && steamIDFriend.m_SteamID == SteamUser.localUser.m_SteamID ? Environment.UserName : string.Empty;
		}
	}
}
