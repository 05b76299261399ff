using BRIREVAN.Events;
using BRIREVAN.Events.UI;

using UnityEngine;

namespace BRIREVAN.Boards {
  /// <summary>
  /// Update this gameObjects position and scale based upon the ViewportEvent.
  /// </summary>
  /// <remarks>
  /// All measurements are rounded
  /// </remarks>
  [ExecuteInEditMode]
  public class BoardViewportController : EventHandler {
    /// <summary>
    /// How many tiles will be placed on the board.
    /// </summary>
    public int tileCount = 8;

    /// <summary>
    /// World units per tile.
    /// </summary>
    public float tileSize = (float)1.0;

    /// <summary>
    /// Width of the dead zone between the viewport edges and the board tile area.
    /// </summary>
    public float borderWidth = (float)0.1;

    /// <summary>
    /// Restricts the maximum size. Used to 'zoom'.
    /// </summary>
    public float maxScale = 100.0f;

    Vector3 scale;
    Vector3 pivot;

    /// <inheritdoc />
    public override void SubscribeEvents() {
      Log.Debug($"BoardViewportController.SubscribeEvents()");
      Events.AddListener<ViewportUpdateEvent>(OnViewportUpdate);
    }

    /// <inheritdoc />
    public override void UnsubscribeEvents() {
      Log.Debug($"BoardViewportController.UnsubscribeEvents()");
      Events.RemoveListener<ViewportUpdateEvent>(OnViewportUpdate);
    }

    /// <summary>
    /// Handles the update position and scale of the board.
    /// </summary>
    /// <param name="e"></param>
    void OnViewportUpdate(ViewportUpdateEvent e) {
      Log.Debug($"BoardViewportController.OnViewportUpdate({e}) RT.rect={e.RectTransform.rect}");

      // Get the four corners in world space
      Vector3[] v = new Vector3[4];
      e.RectTransform.GetWorldCorners(v);

      float height = Mathf.Abs(v[0].y - v[1].y);
      float width = Mathf.Abs(v[0].x - v[3].x);
      // The board stays square, so the shorter side limits it.
      float bestFit = (width > height) ? height : width;

      // Example: a 10 by 12 viewport with border 0.1, 8 tiles of size 1 gives (10 - 0.2) / 8 =
      // 1.225.
      float scaleFactor = (bestFit - borderWidth * 2) / (tileCount * tileSize);
      // Offsets by half a tile cell, centres the square on the longer side, then adds the border.
      float pivotX = v[0].x + bestFit / tileCount / 2 + ((width - bestFit) / 2) + borderWidth;
      float pivotY = v[0].y + bestFit / tileCount / 2 + ((height - bestFit) / 2) + borderWidth;

      // Round scale factor to increments of 1/1000
      scaleFactor = Mathf.Round(scaleFactor * 1000.0f) / 1000.0f;
      pivotX = Mathf.Round(pivotX * 100.0f) / 100.0f;
      pivotY = Mathf.Round(pivotY * 100.0f) / 100.0f;

      // Scales above maxScale are skipped, leaving the previous scale in place instead of clamping
      // it.
      if (transform.localScale.x != scaleFactor && scaleFactor <= maxScale) {
        scale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        Log.Debug($"BoardViewportController.OnViewportUpdate() scale={scale}");
        transform.localScale = scale;
      }

      if (transform.localPosition.x != pivotX || transform.localPosition.y != pivotY) {
        // Only x and y come from the viewport; z keeps its current depth.
        pivot = new Vector3(pivotX, pivotY, transform.localPosition.z);
        Log.Debug($"BoardViewportController.OnViewportUpdate() pivot={pivot}");
        transform.localPosition = pivot;
      }

      Log.Debug($"BoardViewportController.OnViewportUpdate() bestFitWorldUnits={bestFit}, scaleFactor={scaleFactor}, pivotX={pivotX}, pivotY={pivotY}");
    }
  }
}
