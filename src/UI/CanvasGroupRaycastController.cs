/*
 * Stops the sibling CanvasGroup from blocking raycasts while the input mode is Controller, and
 * lets it block them for any other mode, reacting to InputModeChangeEvent from the event system.
 * Until the first such event arrives, the group keeps whatever blocksRaycasts value it already
 * had.
 */
using BRIREVAN.Events;
using System;
using UnityEngine;

namespace BRIREVAN.UI
{
    /// <summary>
    /// Enable or Disable raycasting on a CanvasGroup based on the current input mode
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
	public class CanvasGroupRaycastController : BRIREVAN.Events.EventHandler
    {
        private CanvasGroup canvasGroup;

        /// <summary>
        /// Fetches the group after calling base.OnEnable, so the cached reference is refreshed
        /// every time the component is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            Log.Debug(string.Format("CanvasGroupRaycastController.OnEnable()"));
            base.OnEnable();
            canvasGroup = GetComponent<CanvasGroup>();
        }

        #region Event Handlers and Mothods (5)

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("CanvasGroupRaycastController.SubscribeEvents() this={0}", this));
            Events.AddListener<InputModeChangeEvent>(OnInputModeChange);
        }
        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("CanvasGroupRaycastController.UnsubscribeEvents() this={0}", this));
            Events.RemoveListener<InputModeChangeEvent>(OnInputModeChange);
        }

        protected virtual void OnInputModeChange(InputModeChangeEvent e)
        {
            Log.Debug(string.Format("Selector.OnInputModeChange({0})", e));
            // With Controller input, raycasts pass through this group. Every other mode restores
            // blocking, so pointer input reaches the group's elements again.
            if (e.InputMode == InputMode.Controller)
            {
                canvasGroup.blocksRaycasts = false;
            }
            else
            {
                canvasGroup.blocksRaycasts = true;
            }
        }
        #endregion Event Handlers and Mothods 
    }
}
