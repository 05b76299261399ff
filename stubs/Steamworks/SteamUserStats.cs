// Stand-in for Steamworks.NET's SteamUserStats (Valve's Steam client, not served by any registry): stats, achievements and leaderboards of the one local account, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
	public static class SteamUserStats
	{
		class Entry
		{
			public CSteamID user;
			public int score;
			public int[] details;
			public UGCHandle_t ugc;
		}

		/// <summary>
		/// Sorted descending, the one sort method: the highest score is best.
		/// </summary>
		class Board
		{
			public string name;
			public List<Entry> entries = new List<Entry>();

			/// <summary>
			/// Best first; equal scores keep their upload order.
			/// </summary>
			public List<Entry> Ranked()
			{
				return entries.OrderByDescending(e => e.score).ToList();
			}
		}

		/// <summary>
		/// No schema is known here, so every stat and achievement name is taken as defined.
		/// </summary>
		static readonly Dictionary<string, object> stats = new Dictionary<string, object>();
		static readonly HashSet<string> achieved = new HashSet<string>();
		static readonly List<string> unstoredAchievements = new List<string>();
		static readonly List<Board> boards = new List<Board>();
		static readonly Dictionary<ulong, List<(LeaderboardEntry_t entry, int[] details)>> downloads = new Dictionary<ulong, List<(LeaderboardEntry_t, int[])>>();
		static ulong lastDownload;

		static ulong GameID { get { return (ulong)new CGameID(SteamAPI.appId); } }

		#region stats and achievements

		internal static void Clear()
		{
			stats.Clear();
			achieved.Clear();
			unstoredAchievements.Clear();
			boards.Clear();
			downloads.Clear();
		}

		public static bool RequestCurrentStats()
		{
			if (!SteamAPI.initialized)
			{
				return false;
			}
			// The result is queued at once from memory; in Steam it comes only after the stats are
			// fetched from its servers.
			CallbackDispatcher.Post(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
			return true;
		}

		/// <summary>
		/// Reports the store, then each achievement set since the last store.
		/// </summary>
		public static bool StoreStats()
		{
			if (!SteamAPI.initialized)
			{
				return false;
			}
			CallbackDispatcher.Post(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
			foreach (var name in unstoredAchievements)
			{
				CallbackDispatcher.Post(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = name });
			}
			unstoredAchievements.Clear();
			return true;
		}

		/// <summary>
		/// There is no float overload here, so every stored stat is an int: a float read of a stat
		/// that has been set fails, and a float read of an unset one gives 0.
		/// </summary>
		public static bool SetStat(string pchName, int nData)
		{
			if (!SteamAPI.initialized || string.IsNullOrEmpty(pchName) || stats.TryGetValue(pchName, out object current) && !(current is int))
			{
				return false;
			}
			stats[pchName] = nData;
			return true;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			return GetStat<int>(pchName, out pData);
		}

		public static bool GetStat(string pchName, out float pData)
		{
			return GetStat<float>(pchName, out pData);
		}

		/// <summary>
		/// A stat never set reads 0; a stat of the other type fails.
		/// </summary>
		static bool GetStat<T>(string pchName, out T pData)
		{
			pData = default;
			// No stats need to be received first: in Steam GetStat fails until UserStatsReceived_t
			// has arrived for the game, but here it works right after Init.
			if (!SteamAPI.initialized || string.IsNullOrEmpty(pchName))
			{
				return false;
			}
			if (stats.TryGetValue(pchName, out object value))
			{
				if (!(value is T typed))
				{
					return false;
				}
				pData = typed;
			}
			return true;
		}

		public static bool SetAchievement(string pchName)
		{
			if (!SteamAPI.initialized || string.IsNullOrEmpty(pchName))
			{
				return false;
			}
			if (achieved.Add(pchName))
			{
				unstoredAchievements.Add(pchName);
			}
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = !string.IsNullOrEmpty(pchName) && achieved.Contains(pchName);
			return SteamAPI.initialized && !string.IsNullOrEmpty(pchName);
		}

		#endregion

		#region leaderboards

		static Board Find(SteamLeaderboard_t hSteamLeaderboard)
		{
			ulong index = hSteamLeaderboard.m_SteamLeaderboard;
			return index > 0 && index <= (ulong)boards.Count ? boards[(int)index - 1] : null;
		}

		static SteamLeaderboard_t Handle(Board board)
		{
			return new SteamLeaderboard_t((ulong)boards.IndexOf(board) + 1);
		}

		public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
		{
			if (!SteamAPI.initialized || string.IsNullOrEmpty(pchLeaderboardName))
			{
				return CallbackDispatcher.PostCallResult(new LeaderboardFindResult_t());
			}
			// The sort method and display type are ignored, so a new board always ranks the
			// highest score first; Steam creates a board with the method asked for.
			Board board = boards.Find(b => b.name == pchLeaderboardName);
			if (board == null)
			{
				board = new Board { name = pchLeaderboardName };
				boards.Add(board);
			}
			return CallbackDispatcher.PostCallResult(new LeaderboardFindResult_t { m_hSteamLeaderboard = Handle(board), m_bLeaderboardFound = 1 });
		}

		public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard)
		{
			Board board = Find(hSteamLeaderboard);
			return board != null ? board.name : string.Empty;
		}

		public static int GetLeaderboardEntryCount(SteamLeaderboard_t hSteamLeaderboard)
		{
			Board board = Find(hSteamLeaderboard);
			return board != null ? board.entries.Count : 0;
		}

		/// <summary>
		/// KeepBest (the one method) changes the account's entry only for a better score.
		/// </summary>
		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			Board board = Find(hSteamLeaderboard);
			if (board == null || cScoreDetailsCount < 0 || cScoreDetailsCount > 64 || (pScoreDetails == null ? cScoreDetailsCount > 0 : cScoreDetailsCount > pScoreDetails.Length))
			{
				return CallbackDispatcher.PostCallResult(new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore });
			}

			Entry entry = board.entries.Find(e => e.user.m_SteamID == SteamUser.localUser.m_SteamID);
			// The upload method is ignored, so ForceUpdate also keeps the better score; in Steam
			// it would replace the score with nScore.
			bool better = entry == null || nScore > entry.score;
			if (better)
			{
				if (entry == null)
				{
					entry = new Entry { user = SteamUser.localUser };
					board.entries.Add(entry);
				}
				entry.score = nScore;
				entry.details = new int[cScoreDetailsCount];
				if (cScoreDetailsCount > 0)
				{
					Array.Copy(pScoreDetails, entry.details, cScoreDetailsCount);
				}
			}
			return CallbackDispatcher.PostCallResult(new LeaderboardScoreUploaded_t {
				m_bSuccess = 1,
				m_hSteamLeaderboard = hSteamLeaderboard,
				m_nScore = nScore,
				m_bScoreChanged = (byte)(better ? 1 : 0)
			});
		}

		/// <summary>
		/// Global takes ranks nRangeStart to nRangeEnd (from 1); GlobalAroundUser takes them relative
		/// to the account's own rank; Friends takes the account and its friends, here the account
		/// alone.
		/// </summary>
		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			Board board = Find(hSteamLeaderboard);
			if (board == null)
			{
				return CallbackDispatcher.PostCallResult(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = hSteamLeaderboard }, true);
			}

			List<Entry> ranked = board.Ranked();
			int userIndex = ranked.FindIndex(e => e.user.m_SteamID == SteamUser.localUser.m_SteamID);
			int first, last;
			switch (eLeaderboardDataRequest)
			{
				case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
					first = Math.Max(nRangeStart, 1) - 1;
					last = nRangeEnd - 1;
					break;
				case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
					first = userIndex < 0 ? 0 : Math.Max(userIndex + nRangeStart, 0);
					last = userIndex < 0 ? -1 : userIndex + nRangeEnd;
					break;
				default:
					first = userIndex;
					last = userIndex;
					break;
			}
			last = Math.Min(last, ranked.Count - 1);

			var entries = new List<(LeaderboardEntry_t, int[])>();
			for (int i = Math.Max(first, 0); i <= last; i++)
			{
				entries.Add((new LeaderboardEntry_t {
					m_steamIDUser = ranked[i].user,
					m_nGlobalRank = i + 1,
					m_nScore = ranked[i].score,
					m_cDetails = ranked[i].details.Length,
					m_hUGC = ranked[i].ugc
				}, ranked[i].details));
			}
			var handle = new SteamLeaderboardEntries_t(++lastDownload);
			downloads[handle.m_SteamLeaderboardEntries] = entries;
			return CallbackDispatcher.PostCallResult(new LeaderboardScoresDownloaded_t {
				m_hSteamLeaderboard = hSteamLeaderboard,
				m_hSteamLeaderboardEntries = handle,
				m_cEntryCount = entries.Count
			});
		}

		/// <summary>
		/// Copies at most cDetailsMax details; m_cDetails tells how many the entry has.
		/// </summary>
		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			pLeaderboardEntry = new LeaderboardEntry_t();
			List<(LeaderboardEntry_t entry, int[] details)> entries;
			if (!downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out entries) || index < 0 || index >= entries.Count)
			{
				return false;
			}
			pLeaderboardEntry = entries[index].entry;
			if (pDetails != null)
			{
				int[] details = entries[index].details;
				Array.Copy(details, pDetails, Math.Min(Math.Min(details.Length, cDetailsMax), pDetails.Length));
			}
			return true;
		}

		/// <summary>
		/// Attaches shared content to the account's entry, which must exist.
		/// </summary>
		public static SteamAPICall_t AttachLeaderboardUGC(SteamLeaderboard_t hSteamLeaderboard, UGCHandle_t hUGC)
		{
			Board board = Find(hSteamLeaderboard);
			Entry entry = board?.entries.Find(e => e.user.m_SteamID == SteamUser.localUser.m_SteamID);
			if (entry == null)
			{
				return CallbackDispatcher.PostCallResult(new LeaderboardUGCSet_t { m_eResult = EResult.k_EResultFail, m_hSteamLeaderboard = hSteamLeaderboard });
			}
			entry.ugc = hUGC;
			return CallbackDispatcher.PostCallResult(new LeaderboardUGCSet_t { m_eResult = EResult.k_EResultOK, m_hSteamLeaderboard = hSteamLeaderboard });
		}

		#endregion
	}
}
