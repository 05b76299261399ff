/*
 * Share manager that ignores the filename and url and opens a Twitter tweet page carrying the text
 * and the current localization language code.
 */
using UnityEngine;

using BRIREVAN.Localization;

namespace BRIREVAN.SocialPlatforms.Local {
	public class ShareManager : BRIREVAN.SocialPlatforms.ShareManager
	{
		public ShareManager (GameObject gameObject)
		{
			Log.Debug(string.Format("Local.ShareManager(gameObject: {0})", gameObject));
			this.gameObject = gameObject;
		}

		public override void Share (string filename, string text, string url = "") {
			Log.Debug(string.Format("Local.ShareManager.Share(filename: {0}, text: {1}, url: {2})", filename, text, url));
			// Both values are URL-escaped so that spaces or ampersands in them cannot break the
			// query string.
			Application.OpenURL("http://twitter.com/intent/tweet?text=" + WWW.EscapeURL(text) + "&lang=" + WWW.EscapeURL(LocalizationManager.LanguageCode.ToString()));
		}
	}
}
