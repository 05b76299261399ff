// Stand-in for Steamworks.NET's Callback<T>, CallResult<T> and callback structs (Valve's Steam client, not served by any registry): results wait in a queue until SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>
	/// Results queued by the API calls, delivered in order on RunCallbacks.
	/// </summary>
	internal static class CallbackDispatcher
	{
		static readonly Queue<Action> queue = new Queue<Action>();
		static ulong lastCall;

		/// <summary>
		/// Queues a result for every registered Callback&lt;T&gt;; before Init nothing is queued.
		/// </summary>
		internal static void Post<T>(T result)
		{
			if (SteamAPI.initialized)
			{
				queue.Enqueue(() => Callback<T>.Dispatch(result));
			}
		}

		/// <summary>
		/// Queues the result of one API call for the CallResult&lt;T&gt; set on its handle; before
		/// Init there is no call, and the handle is the invalid 0.
		/// </summary>
		internal static SteamAPICall_t PostCallResult<T>(T result, bool ioFailure = false)
		{
			if (!SteamAPI.initialized)
			{
				return new SteamAPICall_t();
			}
			var call = new SteamAPICall_t(++lastCall);
			queue.Enqueue(() => CallResult<T>.Dispatch(call, result, ioFailure));
			return call;
		}

		/// <summary>
		/// Results queued by the handlers themselves wait for the next run.
		/// </summary>
		internal static void Run()
		{
			for (int count = queue.Count; count > 0 && queue.Count > 0; count--)
			{
				queue.Dequeue()();
			}
		}

		internal static void Clear()
		{
			queue.Clear();
		}
	}

	public sealed class Callback<T> : IDisposable
	{
		public delegate void DispatchDelegate(T param);

		static readonly List<Callback<T>> registered = new List<Callback<T>>();
		DispatchDelegate func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			var callback = new Callback<T> { func = func };
			registered.Add(callback);
			return callback;
		}

		internal static void Dispatch(T result)
		{
			foreach (var callback in registered.ToArray())
			{
				callback.func?.Invoke(result);
			}
		}

		public void Dispose()
		{
			registered.Remove(this);
		}
	}

	/// <summary>
	/// Waits for the result of the one call it was last Set on; a new Set forgets the previous call.
	/// </summary>
	public sealed class CallResult<T> : IDisposable
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		static readonly Dictionary<ulong, CallResult<T>> pending = new Dictionary<ulong, CallResult<T>>();
		APIDispatchDelegate func;
		ulong call;

		public static CallResult<T> Create(APIDispatchDelegate func)
		{
			return new CallResult<T> { func = func };
		}

		public void Set(SteamAPICall_t hAPICall)
		{
			Cancel();
			call = hAPICall.m_SteamAPICall;
			if (call != 0)
			{
				pending[call] = this;
			}
		}

		internal static void Dispatch(SteamAPICall_t hAPICall, T result, bool ioFailure)
		{
			CallResult<T> callResult;
			if (pending.TryGetValue(hAPICall.m_SteamAPICall, out callResult))
			{
				pending.Remove(hAPICall.m_SteamAPICall);
				callResult.call = 0;
				callResult.func?.Invoke(result, ioFailure);
			}
		}

		void Cancel()
		{
			if (call != 0)
			{
				pending.Remove(call);
				call = 0;
			}
		}

		public void Dispose()
		{
			Cancel();
		}
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}

	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}

	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}

	public struct LeaderboardScoresDownloaded_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}

	public struct LeaderboardScoreUploaded_t
	{
		public byte m_bSuccess;
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public int m_nScore;
		public byte m_bScoreChanged;
	}

	public struct LeaderboardUGCSet_t
	{
		public EResult m_eResult;
		public SteamLeaderboard_t m_hSteamLeaderboard;
	}

	public struct RemoteStorageFileShareResult_t
	{
		public EResult m_eResult;
		public UGCHandle_t m_hFile;
		public string m_rgchFilename;
	}

	public struct RemoteStorageDownloadUGCResult_t
	{
		public EResult m_eResult;
		public UGCHandle_t m_hFile;
		public AppId_t m_nAppID;
	}
}
