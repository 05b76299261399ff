/*
 * Stat value kinds; Int is 0 and is the default, and Float is 100.
 */
namespace BRIREVAN.Stats
{
	public enum StatKind
	{
		Int = 0,
		Float = 100
	}
}
