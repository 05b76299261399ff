/*
 * Grid layout that stretches its cells to fill the rect. The column count comes from the screen
 * orientation and the row count from the number of children. The width and height left after
 * spacing and padding are split evenly among them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.UI 
{
	[AddComponentMenu("Layout/Dynamic Grid Layout Group", 152)]
	[ExecuteInEditMode]
	public class DynamicGridLayout : GridLayoutGroup
	{
		[SerializeField]
		public ScreenOrientation verticalWhen = ScreenOrientation.Portrait;
		public int horizontalColumns = 8;
		public int verticalColumns = 4;

		public DynamicGridLayout()
		{
		}

		public bool IsVertical
		{
			get
			{
				return GetIsVertical();
			}
		}

		//---------------------------------------------------------------------
		// LayoutGroup implementation
		//---------------------------------------------------------------------

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();

			float columnCount = -1;
			float rowCount = -1;
			bool isVertical = IsVertical;

		    if (isVertical)
			{
				columnCount = verticalColumns;
			}
			else 
			{
				columnCount = horizontalColumns;
			}

		    if (columnCount <= 0)
			{
				columnCount = 1;
			}

		    // columnCount is a float, so this division is not truncated: 10 children over 4
		    // columns gives 2.5, rounded up to 3 rows.
		    rowCount = Mathf.CeilToInt(transform.childCount / columnCount);
			   
			// Example: height 400, 3 rows, spacing.y 10 and no padding give (400 - 20) / 3, about
			// 126.7.
			float cellHeight = (rectTransform.rect.height - ((rowCount - 1) * spacing.y) - (padding.top + padding.bottom)) / rowCount;
			float cellWidth = (rectTransform.rect.width - ((columnCount - 1) * spacing.x) - (padding.right + padding.left)) / columnCount;

			cellSize = new Vector2(cellWidth, cellHeight);
		}

		bool GetIsVertical()
		{
			bool vertical;

			// A wider-than-tall screen counts as vertical only when verticalWhen is Unknown; any
			// other screen, square included, counts as vertical only when verticalWhen is
			// Portrait.
			if (UnityEngine.Screen.width > UnityEngine.Screen.height)
			{
				vertical = (verticalWhen == ScreenOrientation.Unknown) ? true : false;
			}
			else
			{
				vertical = (verticalWhen == ScreenOrientation.Portrait) ? true : false;
			}

			return vertical;
		}
	}
}
