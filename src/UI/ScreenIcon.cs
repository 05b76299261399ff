/*
 * Swaps a button's icon to match whichever screen was last opened. It listens for ScreenOpenEvent,
 * records the opened screen's id, maps that id to a sprite name, and asks SpriteManager for that
 * sprite to put on the button's Image. Without an assigned button the component disables itself in
 * Awake and never changes a sprite.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Sprites;
using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.UI
{
    /// <summary>
    /// ScreenIcon UI element.
    /// </summary>
    /// https://stackoverflow.com/questions/34882722/binding-variables-to-components-inside-a-ui-slot-unity
    /// https://answers.unity.com/questions/848798/multiple-uis-using-the-same-controller.html
    /// https://answers.unity.com/questions/1159156/modular-inventory-ui.html
    public class ScreenIcon : EventHandler
    {
        public Button button;

        /// <summary>
        /// Id of the most recently opened screen, updated on every ScreenOpenEvent even while the
        /// component is disabled.
        /// </summary>
        private ScreenId screenId;

        /// <summary>
        /// Image on the button itself, found in Awake; it stays null when no button is assigned.
        /// </summary>
        private Image image;

        protected virtual void Awake()
        {
            Log.Debug($"ScreenIcon.Awake()");
            if (button != null)
            {
                image = button.GetComponent<Image>();
            }
            else
            {
                enabled = false;
                Log.Error($"ScreenIcon.Awake() button not assigned");
            }
        }

        public override void SubscribeEvents()
        {
            Log.Debug($"ScreenIcon.SubscribeEvents()");
            Events.AddListener<ScreenOpenEvent>(OnScreenOpen);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"ScreenIcon.UnsubscribeEvents()");
            Events.RemoveListener<ScreenOpenEvent>(OnScreenOpen);
        }

        private void OnScreenOpen(ScreenOpenEvent e)
        {
            Log.Debug($"ScreenIcon.OnScreenOpen({e})");
            screenId = e.Screen.id;
            // The id is stored before this check, so a disabled icon still tracks the latest
            // screen but keeps its sprite. For example, opening ScreenId.Audio selects
            // "Tokens-Speaker", while any id not listed, such as LevelSelect, falls to
            // "Tokens-Circle".
            if (enabled)
            {
                string name = string.Empty;
                switch (screenId)
                {
                    case ScreenId.Play:
                        name = "Tokens-Play";
                        break;
                    case ScreenId.Options:
                        name = "Tokens-Gear";
                        break; 
                    case ScreenId.Audio:
                        name = "Tokens-Speaker";
                        break;
                    case ScreenId.Video:
                        name = "Tokens-VideoCamera";
                        break;
                    case ScreenId.Language:
                        name = "Tokens-SpeechBubble";
                        break;
                    case ScreenId.Settings:
                        name = "Tokens-Gears";
                        break;
                    case ScreenId.Achievements:
                        name = "Tokens-Achievements";
                        break;
                    case ScreenId.Leaderboards:
                        name = "Tokens-Leaderboards";
                        break;
                    default:
                        name = "Tokens-Circle";
                        break;
                }
                // Every branch above, default included, assigns a non-empty name, so the sprite
                // lookup runs for each opened screen.
                if (name != string.Empty)
                {
                    image.sprite = SpriteManager.Instance.Sprite(name);
                }
            }
        }
    }
}
