using BRIREVAN.Events;
using TMPro;

namespace BRIREVAN.Localization
{
    /// <summary>
    /// Writes the localized text for a key into the TMP_Text on the same object, when enabled and
    /// whenever the language changes. Without an entry for the key the text already shown stays.
    /// </summary>
    public class LocalizedTextUGUI : EventHandler
    {
        /// <summary>
        /// The key of the text.
        /// </summary>
        public string id;

        private TMP_Text text;

        protected override void OnEnable()
        {
            Log.Verbose($"LocalizedTextUGUI.OnEnable()");
            base.OnEnable();
            Localize();
        }

        public override void SubscribeEvents()
        {
            Events.AddListener<LanguageCodeChangeCommandEvent>(OnLanguageCodeChangeCommand);
        }

        public override void UnsubscribeEvents()
        {
            Events.RemoveListener<LanguageCodeChangeCommandEvent>(OnLanguageCodeChangeCommand);
        }

        protected virtual void OnLanguageCodeChangeCommand(LanguageCodeChangeCommandEvent e)
        {
            if (e.Handled)
            {
                Localize();
            }
        }

        /// <summary>
        /// Looks the key up and shows the result.
        /// </summary>
        public virtual void Localize()
        {
            if (text == null)
            {
                text = GetComponent<TMP_Text>();
            }
            if (text == null)
            {
                Log.Error($"LocalizedTextUGUI.Localize() this={this} has no TMP_Text");
                return;
            }
            var localizedText = LocalizedTextIO.Text(GetKey(), text.text, true);
            if (localizedText != null)
            {
                text.text = localizedText.Text;
            }
        }

        /// <summary>
        /// The key to look up, id unless a subclass works it out.
        /// </summary>
        protected virtual string GetKey()
        {
            return id;
        }
    }
}
