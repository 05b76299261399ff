using UnityEngine;

namespace BRIREVAN.Extensions
{
	/// <summary>
	/// Screen-space helpers for transforms that are not RectTransforms.
	/// </summary>
	public static class TransformExtension
	{
		/// <summary>
		/// Fills corners with the screen positions of the corners of the transform's renderer
		/// bounds, clockwise from bottom-left as RectTransform.GetWorldCorners orders them:
		/// bottom-left, top-left, top-right, bottom-right. Without a renderer all four are the
		/// transform's own position. Uses the main camera.
		/// </summary>
		public static void GetScreenCorners(this Transform transform, Vector3[] corners)
		{
			var renderer = transform.GetComponent<Renderer>();
			var bounds = renderer != null ? renderer.bounds : new Bounds(transform.position, Vector3.zero);
			var min = Camera.main.WorldToScreenPoint(bounds.min);
			var max = Camera.main.WorldToScreenPoint(bounds.max);
			corners[0] = new Vector3(min.x, min.y, min.z);
			corners[1] = new Vector3(min.x, max.y, min.z);
			corners[2] = new Vector3(max.x, max.y, min.z);
			corners[3] = new Vector3(max.x, min.y, min.z);
		}
	}
}
