/*
 * Progress bar identifiers; None is 0 and is the default.
 */
namespace BRIREVAN.UI
{
	public enum ProgressBarId
	{
		None = 0,
		CampaignProgress = 100,
	}
}
