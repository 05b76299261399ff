using UnityEngine;
using UnityEngine.UI;

using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Extensions;
using BRIREVAN.Products;

namespace BRIREVAN.UI
{
    /// <summary>
    /// Background theme. 
    /// </summary>
    [ExecuteInEditMode]
    public class BackgroundTheme : EventHandler
    {
        #region properties
        /// <summary>
        /// Gets or sets the background. 
        /// </summary>
        public Image image;
        #endregion
        #region instance variables
        /// <summary>
        /// Flag is set whenever the background image is null, regardless if there is another behavior that configures camear background. 
        /// </summary>
        private bool disabled;
        #endregion
        #region constructors
        #endregion
        #region event subscription
        /// <summary>
        /// Awakes the instance. 
        /// </summary>
        /// <remarks>
        /// Base method must be callled if overridden in sub-class to support BackgroundManager screen events. 
        /// </remarks>
        protected virtual void Awake()
        {
            Log.Verbose($"BackgroundTheme.Awake()");

            if (image == null)
            {
                // Once set, the flag is never cleared here, so this instance ignores every screen
                // open even if an image is assigned later.
                disabled = true;
                Log.Error($"BackgroundTheme.Awake() image not assigned");
                return;
            }
        }

        /// <summary>
        /// Regsister event listeneres in sub-class. 
        /// </summary>
        public override void SubscribeEvents()
        {
            Log.Verbose($"BackgroundTheme.SubscribeEvents() name={name}");

            Events.AddListener<ScreenOpenEvent>(OnScreenOpen);
        }

        /// <summary>
        /// Unregisters event listeners from sub-class. 
        /// </summary>
        public override void UnsubscribeEvents()
        {
            Log.Verbose($"BackgroundTheme.UnsubscribeEvents() name={name}");

            Events.RemoveListener<ScreenOpenEvent>(OnScreenOpen);
        }
        #endregion
        #region event processing
        /// <summary>
        /// Raises the screen open event.
        /// </summary>
        /// <param name="e">ScreenOpenEvent</param>
        private void OnScreenOpen(ScreenOpenEvent e)
        {
            Log.Debug($"BackgroundTheme.OnScreenOpen({e}) name={name}");

            if (disabled)
            {
                Log.Debug($"BackgroundTheme.OnScreenOpen({e}) name={name} disabled, skipping");
                return;
            }

            // True means the screen wants a background; the image is shown and styled only in that
            // case.
            bool showBackground = !(e.Screen.Flags.HasFlag(ScreenFlags.NoBackground));

            if (showBackground)
            {
                // A screen may supply its own sprite and color; otherwise the product theme's
                // background is used.
                if (e.Screen.background.overrideTheme)
                {
                    image.sprite = e.Screen.background.sprite;
                    image.color = e.Screen.background.color;
                }
                else
                {
                    image.sprite = Product.Instance.Theme.images.imageBackground.sprite;
                    image.color = Product.Instance.Theme.images.imageBackground.color;
                }
            }

            // Writes enabled only when it changes, so an image already in the right state is left
            // untouched.
            if (image.enabled != showBackground)
            {
                image.enabled = showBackground;
            }
        }
        #endregion
    }
}
