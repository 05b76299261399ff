/*
 * Forwards the EventSystem's pointer enter and exit callbacks for this object onto the event bus
 * as PointerEnterEvent and PointerExitEvent, with itself as Sender and the raw PointerEventData
 * attached, where listeners such as HintController pick them up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.UI;

namespace BRIREVAN.UI
{
    public class PointerEventAnnouncer : BehaviourBase, IPointerEnterHandler, IPointerExitHandler
    {

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            Log.Debug(string.Format("PointerEventAnnouncer.OnPointerEnter() this={0}", this));
            EventManager.Instance.Raise(new PointerEnterEvent() { Sender = this, PointerEventData = eventData });
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            Log.Debug(string.Format("PointerEventAnnouncer.OnPointerExit() this={0}", this));
            EventManager.Instance.Raise(new PointerExitEvent() { Sender = this, PointerEventData = eventData });
        }

    }
}
