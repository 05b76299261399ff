/*
 * Screen states spaced by 100; None is 0 and is the default.
 */
namespace BRIREVAN.UI
{
	public enum ScreenState
	{
		None = 0,
		Opening = 100,
		Active = 200,
		Closing = 300,
		Inactive = 400
	}
}
