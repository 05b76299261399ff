namespace BRIREVAN.Backgrounds
{
    using BRIREVAN.Events;
    using BRIREVAN.Events.UI;
    using BRIREVAN.Extensions;
    using System;
    using UnityEngine;

    /// <summary>
    /// Scale behaviour to make the background cover the entire screen.
    /// </summary>
    [ExecuteInEditMode]
    public class BackgroundStretch : BRIREVAN.Events.EventHandler
    {
        /// <summary>
        /// FitAspect makes both axes use the same factor so the sprite keeps its aspect; Fit
        /// stretches each axis on its own.
        /// </summary>
        public ScaleMode scaleMode = ScaleMode.FitAspect;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundStretch() { }

        #region EventHandler implementation

        /// <summary>
        /// Subscribe to events you want to be broadcast by the appropriate event manager.
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Debug($"BackgroundStretch.SubscribeEvents()");
            Events.AddListener<ViewportUpdateEvent>(OnViewportUpdate);
        }

        /// <summary>
        /// Unsubscribe to events you no longer want to be broadcast by the appropriate event manager.
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Debug($"BackgroundStretch.UnsubscribeEvents()");
            Events.RemoveListener<ViewportUpdateEvent>(OnViewportUpdate);
        }

        #endregion

        private void OnViewportUpdate(ViewportUpdateEvent e)
        {
            Log.Debug($"BackgroundStretch.OnViewportUpdate()");
            Scale();
        }

        /// <summary>
        /// Scale the sprites to fit the screen.
        /// </summary>
        private void Scale()
        {
            Log.Debug($"BackgroundStretch.Scale()");
            // Assumes a GameObject named "Canvas" with a Canvas component exists; if not, the next
            // lines throw.
            var go = GameObject.Find("Canvas");
            var canvas = go.GetComponent<Canvas>();
            var scaleFactor = canvas.scaleFactor;
            var rect = canvas.pixelRect;

            var corners = new Vector3[4];
            // Corners run clockwise from bottom-left, so 0 to 3 spans the width and 0 to 1 the
            // height.
            transform.GetScreenCorners(corners);

            var width = rect.width / scaleFactor;
            var height = rect.height / scaleFactor;
            var spriteWidth = Math.Abs(corners[0].x - corners[3].x);
            var spriteHeight = Math.Abs(corners[0].y - corners[1].y);

            var scale = transform.localScale;
            // Dividing by the current scale gives the unscaled sprite size, so repeated viewport
            // updates do not compound the scale.
            spriteWidth /= scale.x;
            spriteHeight /= scale.y;

            // A zero sprite height gives an infinite or NaN aspect and scale.
            var spriteAspect = spriteWidth / spriteHeight;

            // Fit.
            var scaleX = width / spriteWidth * scaleFactor;
            // Example: 1920 px wide, scaleFactor 2, sprite 480 units wide gives 960 / 480 * 2 = 4.
            var scaleY = height / spriteHeight * scaleFactor;

            // True if canvas is rendered from the middle.
            float cameraWidth = rect.width / 2;

            // So that the camera position is not affected by different resolutions
            // and aspect ratios.
            float clippingPlane = canvas.planeDistance;

            // To FULLY fit the screen with sprites.
            float zOfSprite = transform.position.z - canvas.transform.position.z + clippingPlane;

            // Width of the area cameras can see at zOfSprite.
            float halfWidth = cameraWidth / clippingPlane * zOfSprite;

            // Percentage from camera's center to one side.
            float percent = halfWidth / cameraWidth;

            // Value between 1 and 2 that we can use to make sprites FULLY fit insied the screen.
            float multiplier = (percent - 1) / 2 + 1;

            // In FitAspect the smaller axis takes the larger one's factor, so the sprite covers
            // the screen and any overflow is cropped.
            if (scaleMode != ScaleMode.Fit)
            {
                if (rect.width / rect.height < spriteAspect)
                {
                    scaleX = scaleY;
                }
                else
                {
                    scaleY = scaleX;
                }
            }

            // With the sprite on the canvas plane, percent is 1 and multiplier is 1; a sprite
            // behind the plane gets a factor above 1 to make up for the distance.
            Vector3 scaleVector = new Vector3(scaleX * multiplier, scaleY * multiplier, 1f);

            transform.localScale = scaleVector;
        }

        #region Nested Types

        /// <summary>
        /// The default field value is FitAspect, so Fit only applies when set in the inspector.
        /// </summary>
        public enum ScaleMode { Fit, FitAspect }

        #endregion
    }
}
