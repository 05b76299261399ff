// Stand-in for Steamworks.NET's SteamRemoteStorage (Valve's Steam Cloud, not served by any registry): the account's cloud files and shared content, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		class Content
		{
			public string name;
			public byte[] data;
			public bool downloaded;
		}

		/// <summary>
		/// The cloud space this stand-in gives the app.
		/// </summary>
		const ulong quota = 100 * 1024 * 1024;

		static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
		static readonly Dictionary<ulong, Content> shared = new Dictionary<ulong, Content>();
		static ulong lastShared;

		static ulong Used(string except = null)
		{
			return (ulong)files.Where(f => f.Key != except).Sum(f => (long)f.Value.Length);
		}

		internal static void Clear()
		{
			files.Clear();
			shared.Clear();
		}

		/// <summary>
		/// Both cloud checks depend only on whether the API is up; in Steam they reflect the
		/// account's and the app's cloud settings.
		/// </summary>
		public static bool IsCloudEnabledForAccount()
		{
			return SteamAPI.initialized;
		}

		public static bool IsCloudEnabledForApp()
		{
			return SteamAPI.initialized;
		}

		public static bool GetQuota(out ulong pnTotalBytes, out ulong puAvailableBytes)
		{
			pnTotalBytes = SteamAPI.initialized ? quota : 0;
			puAvailableBytes = pnTotalBytes - Used();
			return SteamAPI.initialized;
		}

		/// <summary>
		/// Fails when the data would not fit in the space left.
		/// </summary>
		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			if (!SteamAPI.initialized || string.IsNullOrEmpty(pchFile) || pvData == null || cubData < 0 || cubData > pvData.Length || (ulong)cubData > quota - Used(pchFile))
			{
				return false;
			}
			var data = new byte[cubData];
			Array.Copy(pvData, data, cubData);
			files[pchFile] = data;
			return true;
		}

		public static bool FileExists(string pchFile)
		{
			return pchFile != null && files.ContainsKey(pchFile);
		}

		public static bool FileDelete(string pchFile)
		{
			return pchFile != null && files.Remove(pchFile);
		}

		/// <summary>
		/// Shares a copy of the file as it is now, under a new content handle.
		/// </summary>
		public static SteamAPICall_t FileShare(string pchFile)
		{
			byte[] data;
			if (pchFile == null || !files.TryGetValue(pchFile, out data))
			{
				return CallbackDispatcher.PostCallResult(new RemoteStorageFileShareResult_t { m_eResult = EResult.k_EResultFail, m_rgchFilename = pchFile });
			}
			var handle = new UGCHandle_t(++lastShared);
			shared[handle.m_UGCHandle] = new Content { name = pchFile, data = (byte[])data.Clone() };
			return CallbackDispatcher.PostCallResult(new RemoteStorageFileShareResult_t { m_eResult = EResult.k_EResultOK, m_hFile = handle, m_rgchFilename = pchFile });
		}

		public static SteamAPICall_t UGCDownload(UGCHandle_t hContent, uint unPriority)
		{
			Content content;
			if (!shared.TryGetValue(hContent.m_UGCHandle, out content))
			{
				return CallbackDispatcher.PostCallResult(new RemoteStorageDownloadUGCResult_t { m_eResult = EResult.k_EResultFail, m_hFile = hContent, m_nAppID = SteamAPI.appId });
			}
			// Content counts as downloaded at once, so GetUGCDetails and UGCRead succeed even
			// before the call result is delivered; in Steam the content is readable only once
			// RemoteStorageDownloadUGCResult_t has arrived.
			content.downloaded = true;
			return CallbackDispatcher.PostCallResult(new RemoteStorageDownloadUGCResult_t { m_eResult = EResult.k_EResultOK, m_hFile = hContent, m_nAppID = SteamAPI.appId });
		}

		/// <summary>
		/// Only downloaded content has details.
		/// </summary>
		public static bool GetUGCDetails(UGCHandle_t hContent, out AppId_t pnAppID, out string ppchName, out int pnFileSizeInBytes, out CSteamID pSteamIDOwner)
		{
			pnAppID = AppId_t.Invalid;
			ppchName = null;
			pnFileSizeInBytes = 0;
			pSteamIDOwner = new CSteamID();
			Content content;
			if (!shared.TryGetValue(hContent.m_UGCHandle, out content) || !content.downloaded)
			{
				return false;
			}
			pnAppID = SteamAPI.appId;
			ppchName = content.name;
			pnFileSizeInBytes = content.data.Length;
			pSteamIDOwner = SteamUser.localUser;
			return true;
		}

		/// <summary>
		/// Reads downloaded content from cOffset; Close releases the download afterwards.
		/// </summary>
		public static int UGCRead(UGCHandle_t hContent, byte[] pvData, int cubDataToRead, uint cOffset, EUGCReadAction eAction)
		{
			Content content;
			if (pvData == null || !shared.TryGetValue(hContent.m_UGCHandle, out content) || !content.downloaded)
			{
				return 0;
			}
			int count = (int)Math.Max(0, Math.Min(Math.Min(cubDataToRead, pvData.Length), content.data.Length - (long)cOffset));
			if (count > 0)
			{
				Array.Copy(content.data, (long)cOffset, pvData, 0, count);
			}
			if (eAction == EUGCReadAction.k_EUGCRead_Close)
			{
				content.downloaded = false;
			}
			return count;
		}
	}
}
