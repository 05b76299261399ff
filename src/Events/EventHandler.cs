using BRIREVAN.Events;
using System;
using UnityEngine;

namespace BRIREVAN.Events
{
    /// <summary>
    /// Event handler.
    /// </summary>
    public abstract class EventHandler : BehaviourBase, IEventHandler
    {
        public abstract void SubscribeEvents();
        public abstract void UnsubscribeEvents();

        /// <summary>
        /// Raises the enable event.
        /// </summary>
        protected virtual void OnEnable()
        {
            // Subscription follows the enabled state, so disabling a component removes its
            // handlers and re-enabling adds them again.
            SubscribeEvents();
        }

        /// <summary>
        /// Raises the disable event.
        /// </summary>
        protected virtual void OnDisable()
        {
            // Must stay symmetric with OnEnable, otherwise handlers stay registered on disabled or
            // destroyed objects.
            UnsubscribeEvents();
        }
    }
}
