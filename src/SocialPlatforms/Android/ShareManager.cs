/*
 * Android share manager that keeps the given GameObject on its base class; its Share only logs its
 * three arguments at debug level.
 */
using UnityEngine;

namespace BRIREVAN.SocialPlatforms.Android {
	public class ShareManager : BRIREVAN.SocialPlatforms.ShareManager
	{
		public ShareManager (GameObject gameObject)
		{
			Log.Debug(string.Format("Android.ShareManager(gameObject: {0})", gameObject));
			this.gameObject = gameObject;
		}

		public override void Share (string filename, string text, string url = "") {
			Log.Debug(string.Format("Android.ShareManager.Share(filename: {0}, text: {1}, url: {2})", filename, text, url));
		}
	}
}
