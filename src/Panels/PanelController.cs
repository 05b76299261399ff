/*
 * Drives a set of child Panel components as one ordered sequence in which a single panel is marked
 * open at a time. On enable it rebuilds the panel list from its children, hides them and opens the
 * initial panel. OpenPanel then remembers the outgoing panel's selection, closes that panel
 * through its animator, picks a selection in the new panel, and refreshes the previous/next
 * buttons and the breadcrumb event. East and West input actions step forward and back through the
 * same list. The openAnimation field holds the open panel's animator, and OpenPanel and
 * CloseCurrent check it to decide whether anything needs to change.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BRIREVAN.UI;

namespace BRIREVAN.Panels
{
    /// <summary>
    /// Controller for Panels.
    /// </summary>
    public class PanelController : UIContainer
    {
        /// <summary>
        /// Panel opened on enable. When null, the first registered panel is opened, so at least one
        /// child panel with an id must exist.
        /// </summary>
        public Panel initiallyOpen;

        /// <summary>
        /// Animator bool parameter that is set true to open a panel and false to close it. It is
        /// hashed once into openParameterId.
        /// </summary>
        readonly private string openTransitionName = "Open";
        /// <summary>
        /// Animator state name on layer 0 that DisablePanelDelayed waits for before it deactivates
        /// a closing panel.
        /// </summary>
        readonly private string closedStateName = "Closed";

        /// <summary>
        /// Animator of the panel currently marked open, or null after CloseCurrent or OnDisable.
        /// </summary>
        private Animator openAnimation;
        private int openParameterId;

        public SelectableController buttonPrevious;
        public SelectableController buttonNext;

        /// <summary>
        /// Registered panels in child hierarchy order. A panel's list position sets its
        /// Next/Previous order and its breadcrumb index.
        /// </summary>
        public System.Collections.Generic.List<Panel> Panels { get; set; }

        public Panel CurrentPanel { get; private set; }

        #region private methods

        /// <summary>
        /// Rebuilds Panels on every enable, including inactive children. Each panel with a
        /// non-empty id not seen before is added and deactivated, so only the panel opened next
        /// becomes visible. A panel with an empty or already registered id is logged and left in
        /// its current active state, and it cannot be reached through Next, Previous or
        /// OpenPanel(string).
        /// </summary>
        private void Initialize()
        {
            Log.Debug(string.Format("PanelController.Initialize()"));
            Panels = new System.Collections.Generic.List<Panel>();
            var panels = GetComponentsInChildren<Panel>(true);
            foreach (var panel in panels)
            {
                if (!string.IsNullOrEmpty(panel.Id))
                {
                    // The first panel with a given id wins. When two children share an id, the
                    // later one in hierarchy order is skipped.
                    if (!Panels.Exists(p => p.Id == panel.Id))
                    {
                        Log.Debug(string.Format("PanelController.Initialize() add Panel={0} to Panels", panel));
                        Panels.Add(panel);
                        panel.gameObject.SetActive(false);
                    }
                    else
                    {
                        Log.Error(string.Format("PanelController.Initialize() panel={0} id is duplicated. Ignoring panel.", panel));
                    }
                }
                else
                {
                    Log.Error(string.Format("PanelController.Initialize() panel={0} does not have an id assigned", panel));
                }
            }
            openParameterId = Animator.StringToHash(openTransitionName);
        }

        #endregion

        #region UIContainer impl

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("PanelController.SubscribeEvents()"));
            base.SubscribeEvents();
            Events.AddListener<Events.InputActionEvent>(OnInputAction);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("PanelController.UnsubscribeEvents()"));
            base.UnsubscribeEvents();
            Events.RemoveListener<Events.InputActionEvent>(OnInputAction);
        }

        /// <summary>
        /// When the matching button is assigned, the press is simulated on that button so its own
        /// submit handling runs and its hover visuals show. Without a button, the controller
        /// navigates directly.
        /// </summary>
        private void OnInputAction(Events.InputActionEvent e)
        {
            Log.Verbose(string.Format("PanelController.OnInputAction({0})", e));
            switch (e.InputAction)
            {
                case InputAction.East:
                    if (buttonNext != null)
                    {
                        StartCoroutine(SimulateButtonPress(buttonNext.gameObject));
                    }
                    else
                    {
                        OnNext();
                    }
                    break;
                case InputAction.West:
                    if (buttonPrevious != null)
                    {
                        StartCoroutine(SimulateButtonPress(buttonPrevious.gameObject));
                    }
                    else
                    {
                        OnPrevious();
                    }
                    break;
            }
        }

        protected override void OnEnable()
        {
            Log.Debug(string.Format("PanelController.OnEnable()"));
            base.OnEnable();
            // Initialize must run before opening, because OpenPanel and ConfigureUIWidgets look
            // panels up in the freshly built list.
            Initialize();
            if (initiallyOpen != null)
            {
                OpenPanel(initiallyOpen);
            }
            else
            {
                OpenPanel(Panels[0]);
            }
        }

        protected virtual void Start()
        {
            Log.Debug(string.Format("PanelController.Start()"));
            ConfigureUIWidgets();
        }

        protected override void OnDisable()
        {
            Log.Debug(string.Format("PanelController.OnDisable()"));
            // Clearing openAnimation keeps the next OnEnable from hitting OpenPanel's
            // same-animator early return. The initial panel is then opened and animated again even
            // if it was the last one open.
            openAnimation = null;
            base.OnDisable();
        }

        /// <summary>
        /// Applies the base input mode first. For keyboard and controller it then focuses an
        /// element in the current panel: the panel's remembered selection, or else the first
        /// enabled selectable under its animator object. Mouse mode sets no selection, and any
        /// other mode only logs, and only while Game is set. The keyboard and controller branch
        /// needs CurrentPanel to be non-null.
        /// </summary>
        protected override InputMode ConfigureInputMode(InputMode mode = InputMode.None)
        {
            Log.Debug(string.Format("PanelController.ConfigureInputMode(inputMode: {0})", mode));
            mode = base.ConfigureInputMode(mode);
            switch (mode)
            {
                case InputMode.Mouse:
                    break;
                case InputMode.Keyboard:
                case InputMode.Controller:
                    var selected = CurrentPanel.Selected;
                    if (selected == null)
                    {
                        Log.Debug(string.Format("PanelController.ConfigureInputMode() CurrentPanel.Selected is null"));
                        selected = UIContainer.FindFirstEnabledSelectable(CurrentPanel.animator.gameObject);
                    }
                    SetSelected(selected);
                    break;
                default:
                    if (Game != null)
                    {
                        Log.Error(string.Format("PanelController.ConfigureInputMode({0}) unexpected InputMode", mode));
                    }
                    break;
            }
            return mode;
        }

        #endregion

        #region public API

        /// <summary>
        /// Moves one step forward without wrapping. For example, with three panels and the current
        /// one at index 2, the test 2 &lt; 2 fails and nothing opens.
        /// </summary>
        public virtual void OnNext()
        {
            var i = Panels.FindIndex(p => p.Id == CurrentPanel.Id);
            if (i < Panels.Count - 1)
            {
                var panel = Panels[++i];
                OpenPanel(panel);
            }
        }

        /// <summary>
        /// Moves one step back without wrapping, so at index 0 nothing happens.
        /// </summary>
        public virtual void OnPrevious()
        {
            var i = Panels.FindIndex(p => p.Id == CurrentPanel.Id);
            if (i > 0)
            {
                var panel = Panels[--i];
                OpenPanel(panel);
            }
        }

        /// <summary>
        /// Opens the first panel whose id matches and returns true. When no panel matches, it
        /// returns false and changes nothing.
        /// </summary>
        public bool OpenPanel(string id)
        {
            var found = Panels.Find(p => p.Id == id);
            if (found != null)
            {
                OpenPanel(found);
                return true;
            }
            return false;
        }

        public void OpenPanel(Panel panel)
        {
            Log.Debug(string.Format("PanelController.OpenPanel({0})", panel));
            Animator anim = panel.animator;
            // Reopening the panel that is already open does nothing, so its animation and stored
            // selection are left untouched.
            if (openAnimation == anim)
            {
                return;
            }
            // The incoming panel is activated first so that its selectables can be found and its
            // animator can run.
            anim.gameObject.SetActive(true);
            var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            if (CurrentPanel != null)
            {
                Log.Debug(string.Format("PanelController.OpenPanel() storing last panel {0} selected to {1}", CurrentPanel, selected));
                // The selection is stored before CloseCurrent runs and before CurrentPanel
                // changes. Returning to the outgoing panel later then restores the element the
                // user had focused.
                CurrentPanel.Selected = selected;
            }
            CloseCurrent();
            selected = panel.Selected;
            if (selected == null)
            {
                Log.Debug(string.Format("PanelController.OpenPanel() panel.Selected is null"));
                selected = UIContainer.FindFirstEnabledSelectable(anim.gameObject);
            }
            SetSelected(selected);
            CurrentPanel = panel;
            // On the first open the input mode is still None, so it is configured here after
            // CurrentPanel is set, because ConfigureInputMode reads CurrentPanel.Selected.
            if (this.inputMode == InputMode.None)
            {
                this.inputMode = ConfigureInputMode(InputMode.None);
            }
            // Assigned only after CloseCurrent has used and cleared the previous animator.
            openAnimation = anim;
            openAnimation.SetBool(openParameterId, true);
            ConfigureUIWidgets();
        }

        /// <summary>
        /// Finds the current panel's index. Only when both buttons are assigned does it enable
        /// Previous unless at the first panel and Next unless at the last. Example: with four
        /// panels and the second one open, i is 1, both buttons are interactable, and the
        /// breadcrumb event carries Index 1 and CrumbCount 4.
        /// </summary>
        public virtual void ConfigureUIWidgets()
        {
            Log.Debug(string.Format("PanelController.ConfigureUIWidgets()"));
            var i = Panels.FindIndex(p => p.Id == CurrentPanel.Id);
            if (buttonNext != null && buttonPrevious != null)
            {
                buttonPrevious.Interactable = i > 0;
                buttonNext.Interactable = i < Panels.Count - 1;
            }
            Events.Raise(new Events.UI.BreadcrumbHighlightEvent
            {
                Sender = this,
                Index = i,
                CrumbCount = Panels.Count
            });
        }

        /// <summary>
        /// Sends pointer enter and submit to the object at once, waits 0.2 seconds, then sends
        /// pointer exit, so the hover state shows briefly around the submit.
        /// </summary>
        protected virtual System.Collections.IEnumerator SimulateButtonPress(GameObject go)
        {
            var pointer = new UnityEngine.EventSystems.PointerEventData(EventSystem.current);

            UnityEngine.EventSystems.ExecuteEvents.Execute(go, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerEnterHandler);
            UnityEngine.EventSystems.ExecuteEvents.Execute(go, pointer, UnityEngine.EventSystems.ExecuteEvents.submitHandler);
            yield return WaitFor.Seconds(0.2f);
            UnityEngine.EventSystems.ExecuteEvents.Execute(go, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerExitHandler);
        }

        /// <summary>
        /// Close the current Panel in the Controller
        /// </summary>
        public void CloseCurrent()
        {
            Log.Debug(string.Format("PanelController.CloseCurrent()"));
            // Nothing is open yet, for example on the first OpenPanel after an enable.
            if (openAnimation == null)
            {
                return;
            }
            Log.Debug(string.Format("PanelController.CloseCurrent() running close animation"));
            openAnimation.SetBool(openParameterId, false);
            // The panel stays active until its close animation finishes. Clearing openAnimation
            // right away lets another panel be marked open immediately.
            StartCoroutine(DisablePanelDelayed(openAnimation));
            openAnimation = null;
        }

        /// <summary>
        /// Polls animator layer 0 once per frame. Closed counts as reached only while no transition
        /// is running. The wait also ends early if the Open parameter is set back to true, which
        /// happens when the same panel is reopened during its close animation. The object is
        /// deactivated only when Open is still false, so a reopened panel stays visible.
        /// </summary>
        private System.Collections.IEnumerator DisablePanelDelayed(Animator anim)
        {
            Log.Debug(string.Format("PanelController.DisablePanelDelayed({0})", anim));
            bool closedStateReached = false;
            bool wantToClose = true;
            while (!closedStateReached && wantToClose)
            {
                if (!anim.IsInTransition(0))
                {
                    closedStateReached = anim.GetCurrentAnimatorStateInfo(0).IsName(closedStateName);
                }
                wantToClose = !anim.GetBool(openParameterId);
                yield return new WaitForEndOfFrame();
            }
            if (wantToClose)
            {
                anim.gameObject.SetActive(false);
            }
        }

        #endregion
    }
}
