/*
 * Share contract taking a filename, text and an optional url.
 */
namespace BRIREVAN.SocialPlatforms
{
	public interface IShareManager
	{
		void Share(string filename, string text, string url = "");
	}
}
