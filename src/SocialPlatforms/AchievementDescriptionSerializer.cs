/*
 * Holds the fields that describe one achievement and builds a Unity AchievementDescription from
 * them on request. The image is reached through a property backed by a private field.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

namespace BRIREVAN.SocialPlatforms {
	/// <summary>
	/// Description of an achievement.
	/// </summary>
	[Serializable]
	public class AchievementDescriptionSerializer
	{
		// Fields
		public string id = string.Empty;
		public string title = string.Empty;
		public Texture2D image {
			get { return GetImage(); }
			set { SetImage(value); }
		}
		public string unAchievedDesc = string.Empty;
		public string achievedDesc = string.Empty;
		public bool hidden = false;
		/// <summary>
		/// Defaults to 100 and is passed unchanged into the built AchievementDescription.
		/// </summary>
		public int points = 100;
		private Texture2D _image;
		public bool incremental=false;
		public Sprite badgeIconSprite;
		public Sprite badgeIconSpriteUnearned;

		// Class methods
		public AchievementDescriptionSerializer()
		{
		}

		public AchievementDescription AchievementDescription()
		{
			// Only the id, title, image, both descriptions, hidden and points are passed on;
			// incremental and the two badge sprites stay on this object.
			return new AchievementDescription(id, title, image, achievedDesc, unAchievedDesc, hidden, points);
		}

		Texture2D GetImage() { return _image; }
		void SetImage(Texture2D value) { _image = value; }
		public override string ToString ()
		{
			return string.Format("AchievementDescriptionSerializer: id={0}, title={1}", id, title);
		}
	}
}
