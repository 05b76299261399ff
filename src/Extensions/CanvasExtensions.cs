using UnityEngine;

namespace BRIREVAN.Extensions
{
	/// <summary>
	/// Converts world points into anchored positions on a canvas.
	/// </summary>
	public static class CanvasExtensions
	{
		// IMPORTANT:
		// This function assumes the canvas is in screen space overlay at the moment
		// not that it matters for worldPosition to world space centered.
		
		// We have a world transform position
		// Use the camera to translate it so 0,0 = BL and 1,1 = TR in device coordinates
		// Use sizeDelta to derive absolute device coords
		// Maintain the current layout in the inspector by adjusting based on the existing anchor point
		public static Vector2 WorldToCanvasAnchoredPosition (this Canvas canvas, Vector3 worldPosition, Camera camera = null)
		{
			// Falls back to the camera tagged MainCamera; if there is none, the next call throws.
			if (camera == null) {
				camera = Camera.main;
			}
			// Get the Bottom, Left, Top, Right, etc of the gravity spot in the canvas			
			Vector3 spotPosition = camera.WorldToViewportPoint (worldPosition);
			RectTransform canvasRectTransform = canvas.GetComponent<RectTransform> ();
			// Viewport 0..1 is scaled by the canvas size and shifted by half of it, so the result
			// is relative to the canvas centre. Example: a canvas 1920 wide with viewport x 0.75
			// gives 0.75*1920 - 960 = 480. The result matches a child only if that child is
			// anchored at the centre.
			return new Vector2 (
				spotPosition.x * canvasRectTransform.sizeDelta.x - canvasRectTransform.sizeDelta.x * 0.5f,
				spotPosition.y * canvasRectTransform.sizeDelta.y - canvasRectTransform.sizeDelta.y * 0.5f
			);
		}
	}
}
