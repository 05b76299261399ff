using TMPro;
using Events = BRIREVAN.Events;

namespace BRIREVAN.UI {
    /// <summary>
    /// Base of the components that write the TMP_Text on their own object, such as the version
    /// label and the campaign tip. It listens to no events unless a subclass does.
    /// </summary>
    public abstract class BaseText : Events.EventHandler {

        private TMP_Text text;

        protected BaseText() :
            base() {
        }

        /// <summary>
        /// The TMP_Text on the same object, looked up on first use.
        /// </summary>
        public TMP_Text Text {
            get {
                if(text == null) {
                    text = GetComponent<TMP_Text>();
                }
                return text;
            }
        }

        public override void SubscribeEvents() {
        }

        public override void UnsubscribeEvents() {
        }
    }
}
