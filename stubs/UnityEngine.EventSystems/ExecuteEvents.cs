// Stand-in for UnityEngine.EventSystems' ExecuteEvents (Unity engine, not served by any registry): calls a handler interface on a GameObject's active components.
namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(d as PointerEventData);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(d as PointerEventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(d as PointerEventData);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        /// <summary>
        /// Calls functor on every component of target that implements T and is active and
        /// enabled (as Unity does); true when at least one handled it.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
                return false;
            var handled = false;
            foreach (var component in target.GetComponents<Component>())
            {
                if (!(component is T handler))
                    continue;
                if (component is Behaviour behaviour && !behaviour.isActiveAndEnabled)
                    continue;
                functor(handler, eventData);
                handled = true;
            }
            return handled;
        }
    }
}
