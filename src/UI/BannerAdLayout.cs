/*
 * Reserves layout height for a banner ad. It picks 90, 50 or 32 by screen height and subtracts a
 * 20-unit border; for example, a 600-pixel-tall screen gets 30.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.UI
{
	public class BannerAdLayout : LayoutElement
	{
		private float borderSize = 20.0f;
		
		public BannerAdLayout() {}
		
		public override void CalculateLayoutInputVertical()
		{
			float height;
			if (UnityEngine.Screen.height >= 720)
			{
				height = 90.0f - borderSize;
			}
			else if (UnityEngine.Screen.height >= 400)
			{
				height = 50.0f - borderSize;
			}
			else
			{
				height = 32.0f - borderSize;
			}
			
			// Setting both minimum and preferred height makes the layout reserve exactly this
			// height.
			minHeight = height;
			preferredHeight = height;
		}
	}
}
