/*
 * Scene loading modes; Single is 0 and is therefore the default value.
 */
namespace BRIREVAN.Scenes
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1000
	}
}
