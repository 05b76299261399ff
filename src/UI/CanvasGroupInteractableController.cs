/*
 * Turns off interaction on the sibling CanvasGroup while a screen manager is enabled and turns it
 * back on when the manager is disabled, reacting to ScreenManagerEnableEvent and
 * ScreenManagerDisableEvent from the event system. The CanvasGroup reference is cached in Awake,
 * and both handlers use it without a null check, so it must be set before either event arrives.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using System;
using UnityEngine;

namespace BRIREVAN.UI
{
    /// <summary>
    /// Enable or Disable interaction on a CanvasGroup while the screen manager is enabled
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
	public class CanvasGroupInteractableController : BRIREVAN.Events.EventHandler
    {
        private CanvasGroup canvasGroup;

        #region Events and Delegates
        #endregion Events and Delegates

        /// <summary>
        /// RequireComponent makes Unity add a CanvasGroup alongside this component, so this lookup
        /// is expected to find one.
        /// </summary>
        private void Awake()
        {
            Log.Debug(string.Format("CanvasGroupInteractableController.Awake()"));
            canvasGroup = GetComponent<CanvasGroup>();
        }

        #region Event Handlers and Mothods (5)

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("CanvasGroupInteractableController.SubscribeEvents() this={0}", this));
            Events.AddListener<ScreenManagerEnableEvent>(OnScreenManagerEnable);
            Events.AddListener<ScreenManagerDisableEvent>(OnScreenManagerDisable);
        }
        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("CanvasGroupInteractableController.UnsubscribeEvents() this={0}", this));
            Events.RemoveListener<ScreenManagerEnableEvent>(OnScreenManagerEnable);
            Events.RemoveListener<ScreenManagerDisableEvent>(OnScreenManagerDisable);
        }

        /// <summary>
        /// Enabling the screen manager makes this group non-interactable, so input goes to the
        /// screen manager's UI instead. Subclasses may override this reaction.
        /// </summary>
        protected virtual void OnScreenManagerEnable(ScreenManagerEnableEvent e)
        {
            Log.Debug(string.Format("CanvasGroupInteractableController.OnScreenManagerEnable({0})", e));
            canvasGroup.interactable = false;
        }

        /// <summary>
        /// Sets interactable to true unconditionally, so a group that was non-interactable before
        /// the enable event ends up interactable.
        /// </summary>
        protected virtual void OnScreenManagerDisable(ScreenManagerDisableEvent e)
        {
            Log.Debug(string.Format("CanvasGroupInteractableController.OnScreenManagerDisable({0})", e));
            canvasGroup.interactable = true;
        }
        #endregion Event Handlers and Mothods 
    }
}
