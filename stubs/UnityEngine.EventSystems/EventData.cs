// Stand-in for UnityEngine.EventSystems' BaseEventData and PointerEventData (Unity engine, not served by any registry): the data handed to UI handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
