/*
 * Shows a saved screen capture in a RawImage. The texture is loaded from the PNG file named by the
 * ShareCapture settings key when the component is enabled, and again whenever a
 * ScreenCaptureAfterEvent arrives, so the displayed image follows the latest capture.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Sprites;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.UI
{
    /// <summary>
    /// ScreenCaptureDisplay UI element.
    /// </summary>
    [RequireComponent(typeof(RawImage))]
    public class ScreenCaptureDisplay : EventHandler
    {
        private RawImage image;

        public string CaptureFilename
        {
            get { return Settings.FilenameFromKey(SettingsKey.ShareCapture, ".png"); }
        }

        private void Awake()
        {
            Log.Debug($"ScreenCaptureDisplay.Awake()");
            // AssignTexture depends on this field, and Unity runs Awake before OnEnable on the
            // same object, so the field is set by the first load.
            image = GetComponent<RawImage>();
        }

        protected override void OnEnable()
        {
            Log.Debug($"ScreenCaptureDisplay.OnEnable()");
            AssignTexture();
        }

        public override void SubscribeEvents()
        {
            Log.Debug($"ScreenCaptureDisplay.SubscribeEvents() this={this}");
            Events.AddListener<ScreenCaptureAfterEvent>(OnScreenCaptureAfter);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"ScreenCaptureDisplay.UnsubscribeEvents() this={this}");
            Events.RemoveListener<ScreenCaptureAfterEvent>(OnScreenCaptureAfter);
        }

        private void AssignTexture()
        {
            Log.Debug($"ScreenCaptureDisplay.AssignTexture()");
            var filename = CaptureFilename;
            // When no capture file exists yet, only a log line is written and whatever texture the
            // RawImage already holds stays in place.
            if (System.IO.File.Exists(filename))
            {
                image.texture = SpriteIO.LoadTexture(filename);
            }
            else
            {
                Log.Debug($"ScreenCaptureDisplay.AssignTexture() filename {filename} not found");
            }
        }

        /// <summary>
        /// The file is reloaded from disk on each event, so a new capture written under the same
        /// name replaces the shown texture.
        /// </summary>
        protected void OnScreenCaptureAfter(ScreenCaptureAfterEvent e)
        {
            Log.Debug($"ScreenCaptureDisplay.OnScreenCaptureAfter({e})");
            AssignTexture();
        }
    }
}
