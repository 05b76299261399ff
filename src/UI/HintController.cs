/*
 * Shows a hint on the MessageText component of the same object. Hint, select and pointer-enter
 * events set the text from their Hint, while deselect, pointer-exit and screen-open events clear
 * it. The event-bus listeners are added and removed through the EventHandler overrides, and the
 * listening flag tracks whether they are currently registered.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;

namespace BRIREVAN.UI
{
	[RequireComponent(typeof(MessageText))]
    public class HintController : EventHandler
    {
		/// <summary>
		/// Cached in Awake; RequireComponent keeps a MessageText on this object, and the handlers
		/// other than OnScreenOpen use it without a null check.
		/// </summary>
		private MessageText messageText;
		private bool listening;

		private void Awake()
		{
			Log.Debug(string.Format("HintController.Awake()"));
			messageText = GetComponent<MessageText>();
		}
		
		/// <summary>
		/// Subscribes to events
		/// </summary>
		public override void SubscribeEvents()
		{
			Log.Debug(string.Format("HintController.SubscribeEvents() this={0}", this));
			Events.AddListener<ScreenOpenEvent>(OnScreenOpen);
			Events.AddListener<HintEvent>(OnHint);
			Events.AddListener<SelectEvent>(OnSelect);
			Events.AddListener<DeselectEvent>(OnDeselect);
			Events.AddListener<PointerEnterEvent>(OnPointerEnter);
			Events.AddListener<PointerExitEvent>(OnPointerExit);
			listening = true;
		}
		
		/// <summary>
		/// Unsubscribes to events
		/// </summary>
		public override void UnsubscribeEvents()
		{
			Log.Debug(string.Format("HintController.UnsubscribeEvents() this={0}", this));
			// Cleared before the listeners are removed, so a screen-open event handled from here
			// on leaves the text alone.
			listening = false;
			Events.RemoveListener<ScreenOpenEvent>(OnScreenOpen);
			Events.RemoveListener<HintEvent>(OnHint);
			Events.RemoveListener<SelectEvent>(OnSelect);
			Events.RemoveListener<DeselectEvent>(OnDeselect);
			Events.RemoveListener<PointerEnterEvent>(OnPointerEnter);			
			Events.RemoveListener<PointerExitEvent>(OnPointerExit);
		}

		protected virtual void OnScreenOpen(ScreenOpenEvent e)
		{
			Log.Debug(string.Format("HintController.OnScreenOpen({0})", e));

			if (listening && messageText != null)
			{
				messageText.OnUpdate(string.Empty);
			}
		}

		protected virtual void OnHint(HintEvent e)
		{
			Log.Debug(string.Format("HintController.OnHint({0})", e));			
			// Formatting with {0} turns a null Hint into an empty string rather than passing null
			// on.
			messageText.OnUpdate(string.Format("{0}", e.Hint));
		}

		protected virtual void OnSelect(SelectEvent e)
		{
			Log.Debug(string.Format("HintController.OnSelect({0})", e));			
			messageText.OnUpdate(string.Format("{0}", e.Hint));
		}

		protected virtual void OnDeselect(DeselectEvent e)
		{
			Log.Debug(string.Format("HintController.OnDeselect({0})", e));			
			messageText.OnUpdate(string.Empty);
		}

		protected virtual void OnPointerEnter(PointerEnterEvent e)
		{
			Log.Debug(string.Format("HintController.OnPointerEnter({0})", e));			
			messageText.OnUpdate(string.Format("{0}", e.Hint));
		}

		protected virtual void OnPointerExit(PointerExitEvent e)
		{
			Log.Debug(string.Format("HintController.OnPointerExit({0})", e));			
			messageText.OnUpdate(string.Empty);
		}
    }
}
