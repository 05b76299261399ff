using System;
using System.Collections.Generic;

namespace BRIREVAN.Events
{
    /// <summary>
    /// Delivers events to the listeners registered for them. One instance serves the whole
    /// application and lives outside any scene.
    /// </summary>
    public class EventManager
    {
        public delegate void EventDelegate<T>(T e) where T : Event;

        /// <summary>
        /// A listener as it was added, and the call that hands it an Event of its type.
        /// </summary>
        private class Listener
        {
            public Delegate Handler;
            public Action<Event> Invoke;
        }

        private static EventManager instance;

        public static EventManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EventManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Listeners by the exact event type they were added for, in the order they were added.
        /// </summary>
        private readonly Dictionary<Type, List<Listener>> listeners = new Dictionary<Type, List<Listener>>();

        /// <summary>
        /// Adds a listener for events of type T. A handler that is already listening for T is
        /// not added a second time.
        /// </summary>
        public void AddListener<T>(EventDelegate<T> handler) where T : Event
        {
            List<Listener> list;
            if (!listeners.TryGetValue(typeof(T), out list))
            {
                list = new List<Listener>();
                listeners[typeof(T)] = list;
            }
            if (list.Exists(l => l.Handler.Equals(handler)))
            {
                return;
            }
            list.Add(new Listener { Handler = handler, Invoke = e => handler((T)e) });
        }

        /// <summary>
        /// Removes a listener for events of type T. Removing one that is not listening does
        /// nothing.
        /// </summary>
        public void RemoveListener<T>(EventDelegate<T> handler) where T : Event
        {
            List<Listener> list;
            if (listeners.TryGetValue(typeof(T), out list))
            {
                list.RemoveAll(l => l.Handler.Equals(handler));
            }
        }

        /// <summary>
        /// Sends the event to the listeners of its own runtime type only; listeners of a base
        /// type do not receive it (BoardTargetScoreEvent is told apart from BoardScoreEvent that
        /// way). Listeners added while the event is delivered wait for the next one, and a
        /// listener removed meanwhile is not called any more.
        /// </summary>
        public void Raise(Event e)
        {
            List<Listener> list;
            if (!listeners.TryGetValue(e.GetType(), out list))
            {
                return;
            }
            foreach (var listener in list.ToArray())
            {
                if (list.Contains(listener))
                {
                    listener.Invoke(e);
                }
            }
        }
    }
}
