// Stand-in for the Google Universal Analytics Unity plug-in (global GoogleUniversalAnalytics and Analytics, not served by any registry): sends nothing; each hit is appended as one line to the offline cache file.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class GoogleUniversalAnalytics
{
	public enum GoogleAnalyticsRequestType
	{
		Hit,
		Cached,
		MaxHitsSent
	}

	public delegate void OnRequestSendDelegate(string request, GoogleAnalyticsRequestType requestType);

	/// <summary>
	/// Raised for every request; here every request is cached, never sent.
	/// </summary>
	public static event OnRequestSendDelegate OnRequestSend;

	/// <summary>
	/// The offline queue, one request a line, in the app's persistent data folder.
	/// </summary>
	static string CacheFilename
	{
		get { return Path.Combine(Application.persistentDataPath, "GUA-offline-queue.dat"); }
	}

	public int remainingEntriesInOfflineCache
	{
		get { return File.Exists(CacheFilename) ? File.ReadLines(CacheFilename).Count() : 0; }
	}

	/// <summary>
	/// A label left null and a value below 0 are not sent.
	/// </summary>
	public void sendEventHit(string eventCategory, string eventAction, string eventLabel, int eventValue)
	{
		string request = "v=1&t=event&ec=" + Uri.EscapeDataString(eventCategory ?? string.Empty) + "&ea=" + Uri.EscapeDataString(eventAction ?? string.Empty);
		if (eventLabel != null)
		{
			request += "&el=" + Uri.EscapeDataString(eventLabel);
		}
		if (eventValue >= 0)
		{
			request += "&ev=" + eventValue;
		}
		Cache(request);
	}

	public void sendAppScreenHit(string screenName)
	{
		Cache("v=1&t=screenview&cd=" + Uri.EscapeDataString(screenName ?? string.Empty));
	}

	void Cache(string request)
	{
		string path = CacheFilename;
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.AppendAllText(path, request + "\n");
		OnRequestSend?.Invoke(request, GoogleAnalyticsRequestType.Cached);
	}
}

/// <summary>
/// The plug-in's scene object; its tracker is there from the start.
/// </summary>
public class Analytics : MonoBehaviour
{
	public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
}
