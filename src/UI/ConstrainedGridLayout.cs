/*
 * Grid layout that fits a fixed number of columns into its rectangle. It recomputes cellSize on
 * each horizontal layout pass so that the cells fill the width and height left after spacing and
 * padding.
 */
using BRIREVAN.Events;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.UI
{
	[ExecuteInEditMode]
	[AddComponentMenu("Layout/Constrained Grid Layout Group", 152)]
	public class ConstrainedGridLayout : GridLayoutGroup
	{
		#region Public Fields (1) 

		[SerializeField]
		private int columns = 1;

		#endregion Public Fields 

		#region Public Methods (1) 

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();

			float rows = -1;
			float cols = -1;

			cols = columns;
			if (cols <= 0)
				cols = 1;

			// childCount / cols is float division, so 5 children in 2 columns give 2.5, which
			// rounds up to 3 rows. No children falls back to 1 row.
			rows = Mathf.CeilToInt(transform.childCount / cols);
			if (rows <= 0)
				rows = 1;

			// Spacing applies only between rows. For example, 3 rows with a vertical spacing of 10
			// subtract 20 before dividing by the number of rows.
			float fHeight = rectTransform.rect.height - (rows - 1) * spacing.y - (padding.top + padding.bottom);
			float fWidth = rectTransform.rect.width - (cols - 1) * spacing.x - (padding.right + padding.left);

			cellSize = new Vector2(fWidth / cols, fHeight / rows);
			Log.Debug(string.Format("ConstrainedGridLayout.CalculateLayoutInputHorizontal() cellSize={0}, fHeight={1}, fWidth={2}", cellSize, fHeight, fWidth ));
		}

		#endregion Public Methods 
	}

}
