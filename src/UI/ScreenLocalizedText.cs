/*
 * Localized text whose key follows the screen being opened: each ScreenOpenEvent stores the screen
 * id and relocalizes, and without an explicit id the key is "TextTitle" followed by the screen
 * id's name.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Localization;

namespace BRIREVAN.UI
{
    /// <summary>
    /// ScreenLocalizedText UI element.
    /// </summary>
    public class ScreenLocalizedText : LocalizedTextUGUI
    {
        private ScreenId screenId;

        protected override void OnEnable()
        {
            Log.Debug($"ScreenLocalizedText.OnEnable()");
            base.OnEnable();
        }

        public override void SubscribeEvents()
        {
            Log.Debug($"ScreenLocalizedText.SubscribeEvents()");
            base.SubscribeEvents();
            Events.AddListener<ScreenOpenEvent>(OnScreenOpen);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"ScreenLocalizedText.UnsubscribeEvents()");
            base.UnsubscribeEvents();
            Events.RemoveListener<ScreenOpenEvent>(OnScreenOpen);
        }

        public override void Localize()
        {
            Log.Verbose($"ScreenLocalizedText.Localize()");
            // Until the first ScreenOpenEvent arrives, screenId is None and nothing is localized,
            // even when an explicit id is set.
            if (screenId == ScreenId.None)
            {
                Log.Debug($"ScreenLocalizedText.Localize() screenId has not yet been initialized");
                return;
            }
            base.Localize();
        }

        private void OnScreenOpen(ScreenOpenEvent e)
        {
            Log.Debug($"ScreenLocalizedText.OnScreenOpen({e}) name={name}");
            screenId = e.Screen.id;
            Localize();
        }

        protected override string GetKey()
        {
            // For example, with id empty and the Options screen opened, the key becomes
            // "TextTitleOptions"; a non-empty id is returned unchanged whatever screen opened.
            if (string.IsNullOrEmpty(id))
            {
                return $"TextTitle{screenId.ToString()}";
            }
            return id;
        }
    }
}
