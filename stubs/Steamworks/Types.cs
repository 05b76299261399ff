// Stand-in for Steamworks.NET's handle structs and enums (Valve's Steam client, not served by any registry).
namespace Steamworks
{
	/// <summary>
	/// Declares Steam's result, leaderboard and UGC enums with only a few of their members, and
	/// handle structs that each wrap one integer. Unlike Steamworks.NET, these structs have no ==
	/// or != operators and few of its explicit conversions.
	/// </summary>
	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultInvalidParam = 8
	}

	public enum ELeaderboardDataRequest
	{
		k_ELeaderboardDataRequestGlobal = 0,
		k_ELeaderboardDataRequestGlobalAroundUser = 1,
		k_ELeaderboardDataRequestFriends = 2
	}

	public enum ELeaderboardUploadScoreMethod
	{
		k_ELeaderboardUploadScoreMethodKeepBest = 1
	}

	public enum ELeaderboardSortMethod
	{
		k_ELeaderboardSortMethodDescending = 2
	}

	public enum ELeaderboardDisplayType
	{
		k_ELeaderboardDisplayTypeNumeric = 1
	}

	public enum EUGCReadAction
	{
		k_EUGCRead_Close = 2
	}

	public struct AppId_t
	{
		public static readonly AppId_t Invalid = new AppId_t(0);
		public uint m_AppId;

		public AppId_t(uint value) { m_AppId = value; }

		public override string ToString() { return m_AppId.ToString(); }
	}

	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong value) { m_SteamID = value; }

		public override string ToString() { return m_SteamID.ToString(); }
	}

	/// <summary>
	/// A plain app's game id is its app id.
	/// </summary>
	public struct CGameID
	{
		ulong m_GameID;

		public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId; }

		public static explicit operator ulong(CGameID that) { return that.m_GameID; }

		public override string ToString() { return m_GameID.ToString(); }
	}

	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }

		public override string ToString() { return m_SteamAPICall.ToString(); }
	}

	public struct SteamLeaderboard_t
	{
		public ulong m_SteamLeaderboard;

		public SteamLeaderboard_t(ulong value) { m_SteamLeaderboard = value; }

		public override string ToString() { return m_SteamLeaderboard.ToString(); }
	}

	public struct SteamLeaderboardEntries_t
	{
		public ulong m_SteamLeaderboardEntries;

		public SteamLeaderboardEntries_t(ulong value) { m_SteamLeaderboardEntries = value; }
	}

	public struct UGCHandle_t
	{
		public ulong m_UGCHandle;

		public UGCHandle_t(ulong value) { m_UGCHandle = value; }

		public static explicit operator UGCHandle_t(ulong value) { return new UGCHandle_t(value); }

		public override string ToString() { return m_UGCHandle.ToString(); }
	}

	public struct LeaderboardEntry_t
	{
		public CSteamID m_steamIDUser;
		public int m_nGlobalRank;
		public int m_nScore;
		public int m_cDetails;
		public UGCHandle_t m_hUGC;
	}
}
