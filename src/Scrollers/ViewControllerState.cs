/*
 * View controller states, spaced by 100; None is 0 and is the default.
 */
namespace BRIREVAN.Scrollers
{
	public enum ViewControllerState
	{
		None = 0,
		Loading = 100,
		Ready = 200,
		Fetching = 300
	}
}
