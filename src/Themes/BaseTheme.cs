/*
 * Theme contract plus bit-flag enums that choose which camera, image, shadow and text attributes
 * are set; members combine with bitwise OR.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Themes
{
	[Flags]
	public enum CameraAttributes
	{
		None = 0,
		BackgroundColor = 1 << 0
	}

	public interface ITheme
	{
		void Apply();
	}

	[Flags]
	public enum ImageAttributes
	{
		None = 0,
		Image = 1 << 0,
		Color = 1 << 1,
		Alpha = 1 << 2
	}

	[Flags]
	public enum ShadowAttributes
	{
		None = 0,
		/// <summary>
		/// Shadow flags start at 1 &lt;&lt; 1, so Color is 2 and the lowest bit has no named
		/// member.
		/// </summary>
		Color = 1 << 1,
		EffectDistance = 1 << 2,
		UseGraphicAlpha = 1 << 3
	}

	[Flags]
	public enum TextAttributes
	{
		None = 0,
		Font = 1 << 0,
		FontSize = 1 << 1,
		Color = 1 << 2,
		Alpha = 1 << 3
	}
}
