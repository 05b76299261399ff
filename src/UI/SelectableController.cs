using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BRIREVAN.UI
{
    /// <summary>
    /// Sits beside a Selectable and rebroadcasts its selection changes as global SelectEvent and
    /// DeselectEvent, with this component as Sender, so screens, hints and badges need no direct
    /// reference. Interactable is the Selectable's interactable state.
    /// </summary>
    public class SelectableController : BehaviourBase, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Hint sent with SelectEvent, shown by HintController.
        /// </summary>
        public string hint;

        private Selectable selectable;

        /// <summary>
        /// Gets or sets whether the selectable accepts input. False without a Selectable.
        /// </summary>
        public bool Interactable
        {
            get { return Selectable != null && Selectable.interactable; }
            set
            {
                if (Selectable != null)
                {
                    Selectable.interactable = value;
                }
            }
        }

        /// <summary>
        /// The Selectable on the same object, looked up on first use so callers may set
        /// Interactable before Awake has run.
        /// </summary>
        private Selectable Selectable
        {
            get
            {
                if (selectable == null)
                {
                    selectable = GetComponent<Selectable>();
                }
                return selectable;
            }
        }

        protected virtual void Awake()
        {
            Log.Verbose($"SelectableController.Awake() this={this}");
            if (Selectable == null)
            {
                Log.Error($"SelectableController.Awake() this={this} has no Selectable");
            }
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            Log.Debug($"SelectableController.OnSelect() this={this}");
            Events.Raise(new SelectEvent() { Sender = this, Selectable = Selectable, EventData = eventData, Hint = hint });
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            Log.Debug($"SelectableController.OnDeselect() this={this}");
            Events.Raise(new DeselectEvent() { Sender = this, Selectable = Selectable, EventData = eventData });
        }
    }
}
