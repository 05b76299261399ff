// Stand-in for UnityEngine.EventSystems' EventSystem (Unity engine, not served by any registry): the current selection, handing select/deselect to the components.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private GameObject selected;
        private bool selecting;

        /// <summary>The first enabled EventSystem, as in Unity.</summary>
        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public bool sendNavigationEvents { get; set; } = true;

        /// <summary>
        /// Deselects the old object and selects the new one through their IDeselectHandler and
        /// ISelectHandler components; an inactive object is selected without handlers being called.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting || this.selected == selected)
                return;
            selecting = true;
            var data = new BaseEventData(this);
            ExecuteEvents.Execute(this.selected, data, ExecuteEvents.deselectHandler);
            this.selected = selected;
            ExecuteEvents.Execute(selected, data, ExecuteEvents.selectHandler);
            selecting = false;
        }

        /// <summary>
        /// Nothing is drawn, so there is no UI raycaster: pointer input always reaches the world.
        /// The host works UI controls through ExecuteEvents and their events instead.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        protected virtual void OnEnable()
        {
            if (!systems.Contains(this))
                systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            systems.Remove(this);
        }
    }
}
