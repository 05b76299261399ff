namespace BRIREVAN.Ads
{
	/// <summary>
	/// Outcome of an ad show request. NotReady and NoNetwork are set by UnityAdManager itself when
	/// no ad could be requested.
	/// </summary>
	public enum AdShowResult
	{
		Finished,
		Skipped,
		Failed,
		NotReady,
		NoNetwork
	}
}
