/*
 * Base class for screens that show a list through an EnhancedScroller. Subclasses supply the cell
 * count and the cell views; this class manages the loading state, the no-data display, keyboard
 * and controller focus, and keeping the selected cell in view. Start calls Initialize, which
 * connects the scroller's delegate and visibility callback and sets the state to Loading, and then
 * calls Refresh. Setting State raises a ViewControllerStateEvent only when the value changes, and
 * this class also listens for those events to toggle the spinner, the no-data text and the info
 * button. Focus reaches cells through CellViewFocusCommandEvent, and input actions 3 to 5 are
 * passed to virtual hooks.
 */
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using System.Collections;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.UI;

namespace BRIREVAN.Scrollers
{
    public abstract class ViewControllerBase : UIContainer, IEnhancedScrollerDelegate
    {
        #region fields

        /// <summary>
        /// The container that ConfigureInputMode searches for the first selectable. When it is
        /// unassigned, the controller's whole gameObject is searched instead.
        /// </summary>
        public GameObject selectableContainerDefault;
        /// <summary>
        /// Read and written only through the State property, so every change goes through SetState.
        /// </summary>
        private ViewControllerState state;
        public EnhancedScroller scroller;
        public EnhancedScrollerCellView cellViewPrefab;
        /// <summary>
        /// Holds the spinner, the no-data text and the info button that OnViewControllerState shows
        /// or hides.
        /// </summary>
        public ViewControllerNoData viewControllerNoData;
        /// <summary>
        /// The single size GetCellViewSize returns for every cell.
        /// </summary>
        public float cellSize;

        #endregion

        #region unity methods

        #endregion

        #region public properties

        public ViewControllerState State { get { return GetState(); } set { SetState(value); } }
        /// <summary>
        /// The page OnButtonInfo opens. The info button is shown for an empty list only when this
        /// is non-empty.
        /// </summary>
        public string NoDataURL { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Must run before the scroller is used, because the scroller asks this object for its
        /// cells through the delegate. Setting Loading raises a state event only if the state was
        /// not already Loading.
        /// </summary>
        protected virtual void Initialize()
        {
            Log.Debug($"LeaderboardViewController.ViewControllerBase() State {State}");
            scroller.Delegate = this;
            scroller.cellViewVisibilityChanged = CellViewVisibilityChanged;
            State = ViewControllerState.Loading;
        }

        /// <summary>
        /// Unity calls OnEnable before Start, so on the first enable the state is not yet Ready and
        /// the first refresh comes from Start. Later re-enables refresh only once the list is
        /// Ready.
        /// </summary>
        protected override void OnEnable()
        {
            Log.Debug($"ViewControllerBase.OnEnable() State {State}");
            base.OnEnable();
            if (State == ViewControllerState.Ready)
            {
                Refresh();
            }
        }


        protected virtual void Start()
        {
            Log.Debug($"ViewControllerBase.Start()");
            Initialize();
            Refresh();
        }


        public override void SubscribeEvents()
        {
            Log.Debug($"ViewControllerBase.SubscribeEvents()");
            base.SubscribeEvents();
            Events.AddListener<SelectEvent>(OnSelect);
            Events.AddListener<ViewControllerStateEvent>(OnViewControllerState);
            Events.AddListener<InputActionEvent>(OnInputAction);
        }


        public override void UnsubscribeEvents()
        {
            Log.Debug($"ViewControllerBase.UnsubscribeEvents()");
            base.UnsubscribeEvents();
            Events.RemoveListener<SelectEvent>(OnSelect);
            Events.RemoveListener<ViewControllerStateEvent>(OnViewControllerState);
            Events.RemoveListener<InputActionEvent>(OnInputAction);
        }


        /// <summary>
        /// Only Action3, Action4 and Action5 are handled. The base hooks below only log, so
        /// subclasses override them to give the actions meaning.
        /// </summary>
        private void OnInputAction(InputActionEvent e)
        {
            Log.Verbose($"PanelController.OnInputAction({e})");

            switch (e.InputAction)
            {
                case InputAction.Action3:
                    OnAction3();
                    break;
                case InputAction.Action4:
                    OnAction4();
                    break;
                case InputAction.Action5:
                    OnAction5();
                    break;
            }
        }

        protected virtual void OnAction3()
        {
            Log.Debug($"ViewControllerBase.OnAction3()");
        }

        protected virtual void OnAction4()
        {
            Log.Debug($"ViewControllerBase.OnAction4()");
        }

        protected virtual void OnAction5()
        {
            Log.Debug($"ViewControllerBase.OnAction5()");
        }
        #endregion

        #region protected methods

        protected virtual void Clear()
        {
            Log.Debug($"ViewControllerBase.Clear()");
        }

        /// <summary>
        /// Application.OpenURL opens the page outside the game. Without a URL, only an error is
        /// logged.
        /// </summary>
        public void OnButtonInfo()
        {
            Log.Debug($"ViewControllerBase.OnButtonInfo()");
            if (!string.IsNullOrEmpty(NoDataURL))
            {
                Application.OpenURL(NoDataURL);
            }
            else
            {
                Log.Error($"ViewControllerBase.OnButtonInfo() NoDataURL is null");
            }
        }


        /// <summary>
        /// The base version only resets the input mode to None.
        /// </summary>
        protected virtual void Refresh()
        {
            Log.Debug($"ViewControllerBase.Refresh()");
            ConfigureInputMode(InputMode.None);
        }


        /// <summary>
        /// A coroutine: it waits one frame so the scroller can update its cells before any focus is
        /// requested.
        /// </summary>
        protected IEnumerator FocusCellView(int focusIndex = 0)
        {
            Log.Debug($"ViewControllerBase.FocusCellView(focusIndex: {focusIndex})");
            // wait for the scroll view to update its UI elements that may have changed
            yield return null;
            if (scroller.NumberOfCells > 0)
            {
                // An index outside the visible range is replaced by the first visible index on
                // either side. With data indices 4 to 8 visible, a request for 2 or for 10 focuses
                // 4.
                if (focusIndex < scroller.StartDataIndex)
                {
                    focusIndex = scroller.StartDataIndex;
                }
                else if (focusIndex > scroller.EndDataIndex)
                {
                    focusIndex = scroller.StartDataIndex;
                }
                // Any enabled CellViewBase whose dataIndex matches takes the selection.
                Events.Raise(new CellViewFocusCommandEvent() {Handled = false, DataIndex = focusIndex});
            }
            else
            {
                ConfigureInputMode(InputMode.None);
            }
        }


        /// <summary>
        /// Reacts to every ViewControllerStateEvent without checking which controller raised it.
        /// States other than Ready and Fetching change nothing here.
        /// </summary>
        protected virtual void OnViewControllerState(ViewControllerStateEvent e)
        {
            Log.Debug($"ViewControllerBase.OnViewControllerState({e})");
            switch (e.State)
            {
                case ViewControllerState.Ready:
                    viewControllerNoData.spinner.SetActive(false);
                    // With cells present, Ready leaves the no-data text and the info button as
                    // they were; Fetching is the state that hides them.
                    if (scroller.NumberOfCells <= 0)
                    {
                        viewControllerNoData.textNoData.gameObject.SetActive(true);
                        viewControllerNoData.buttonInfo.gameObject.SetActive(!string.IsNullOrEmpty(NoDataURL));
                    }
                    break;
                case ViewControllerState.Fetching:
                    viewControllerNoData.spinner.SetActive(true);
                    viewControllerNoData.textNoData.gameObject.SetActive(false);
                    viewControllerNoData.buttonInfo.gameObject.SetActive(false);
                    break;
            }
        }

        protected virtual void OnSelect(SelectEvent e)
        {
            Log.Debug($"ViewControllerBase.OnSelect({e})");

            // A drag in progress is snapped. If a tween is running, this selection is ignored so
            // that jumps do not stack.
            if (scroller.IsScrolling)
            {
                Log.Debug($"ViewControllerBase.OnSelect({e}) scroller.IsScrolling {scroller.IsScrolling}, scroller.IsTweening {scroller.IsTweening} skipping");
                scroller.Snap();
            }
            if (scroller.IsTweening)
            {
                Log.Warning($"ViewControllerBase.OnSelect({e}) scroller.IsScrolling {scroller.IsScrolling}, scroller.IsTweening {scroller.IsTweening} skipping");

                return;
            }

            if (e.Sender != null)
            {
                // Finds the cell that owns the selected object. Selections outside any cell cause
                // no scrolling.
                CellViewBase cellView = e.Sender.GetComponentInParent<CellViewBase>();
                var jumpDuration = 0.05f;
                if (cellView != null)
                {
                    Log.Debug($"ViewControllerBase.OnSelect() cell {cellView}, scroller.StartDataIndex {scroller.StartDataIndex}, scroller.StartCellViewIndex {scroller.StartCellViewIndex}, scroller.EndDataIndex {scroller.EndDataIndex}, scroller.EndCellViewIndex {scroller.EndCellViewIndex}, scroller.NumberOfCells {scroller.NumberOfCells}");
                    // When the last visible cell is selected, the list moves down one row to show
                    // the cell below. For example, with 20 cells and indices 3 to 7 visible,
                    // selecting 7 jumps so that 4 is at the top.
                    if (cellView.cellIndex == scroller.EndDataIndex)
                    {
                        if (scroller.NumberOfCells - 1 >= scroller.EndDataIndex)
                        {
                            int jumpToIndex = scroller.StartDataIndex + 1;
                            Log.Debug($"ViewControllerBase.OnSelect() reveal south, jumpToIndex {jumpToIndex}");
                            if (jumpToIndex < scroller.NumberOfCells - 1)
                            {
                                // The zero offsets put the target index at the top edge, with a
                                // short 0.05-second eased tween.
                                scroller.JumpToDataIndex(jumpToIndex, 0, 0, false, EnhancedScroller.TweenType.easeInCubic, jumpDuration);
                                // The redraw waits until this tween has finished.
                                StartCoroutine(ForceScrollerRedraw());
                            }
                        }
                    }
                    else if (cellView.cellIndex == scroller.StartDataIndex && scroller.StartDataIndex > 0)
                    {
                        int jumpToIndex = scroller.StartDataIndex - 1;
                        Log.Debug($"ViewControllerBase.OnSelect() reveal north, jumpToIndex {jumpToIndex}");
                        if (jumpToIndex < scroller.NumberOfCells - 1)
                        {
                            scroller.JumpToDataIndex(jumpToIndex, 0, 0, false, EnhancedScroller.TweenType.easeInCubic, jumpDuration);
                            StartCoroutine(ForceScrollerRedraw());
                        }
                    }

                }
            }

        }


        /// <summary>
        /// The base class decides the actual mode, which may differ from the one requested. The
        /// returned mode is the one acted on here and passed back to the caller.
        /// </summary>
        protected override InputMode ConfigureInputMode(InputMode mode = InputMode.None)
        {
            Log.Debug($"ViewControllerBase.ConfigureInputMode(inputMode: {mode})");
            mode = base.ConfigureInputMode(mode);

            switch (mode)
            {
                case InputMode.Mouse:
                    Log.Verbose($"ViewControllerBase.ConfigureInputMode(inputMode: {mode}) mouse mode, nothing to do");
                    break;
                case InputMode.Keyboard:
                case InputMode.Controller:
                    GameObject go = null;
                    if (selectableContainerDefault != null)
                    {
                        Log.Verbose($"ViewControllerBase.ConfigureInputMode(inputMode: {mode}) looking for selectable in selectableContainerDefault {selectableContainerDefault}", selectableContainerDefault);
                        // Without a selectable nothing is selected, and only a debug message is
                        // logged.
                        go = UIContainer.FindFirstEnabledSelectable(selectableContainerDefault);
                    }
                    else
                    {
                        Log.Verbose($"ViewControllerBase.ConfigureInputMode(inputMode: {mode}) looking for selectable in gameObject {gameObject}", gameObject);
                        go = UIContainer.FindFirstEnabledSelectable(gameObject);
                    }
                    if (go != null)
                    {
                        Log.Debug($"ViewControllerBase.ConfigureInputMode() calling SetSelected({go})", go);
                        UIContainer.SetSelected(go);
                    }
                    else
                    {
                        Log.Debug($"ViewControllerBase.ConfigureInputMode() failed to find selectable");
                    }
                    break;
                default:
                    // Any other mode, including None, is logged as an error, but only while Game
                    // is set.
                    if (Game != null)
                    {
                        Log.Error($"ViewControllerBase.ConfigureInputMode({mode}) unexpected InputMode");
                    }
                    break;

            }

            return mode;
        }


        #endregion

        #region subclass responsibilities

        //enhanced scroller
        public abstract int GetNumberOfCells(EnhancedScroller scroller);

        /// <summary>
        /// Together with GetNumberOfCells, this is required by IEnhancedScrollerDelegate. The views
        /// returned must derive from CellViewBase, because CellViewVisibilityChanged casts them and
        /// calls Reset.
        /// </summary>
        public abstract EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);

        //scroller
        public virtual float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return cellSize;
        }


        /// <summary>
        /// Does nothing for an empty list. The jump has zero tween time and places the index a
        /// tenth of the way down the viewport. The redraw and focus coroutines then run side by
        /// side, and FocusCellView waits a frame before it acts.
        /// </summary>
        protected void SelectIndex(int index)
        {
            Log.Debug($"ViewControllerBase.SelectCurrent() jumpToIndex={index}, scroller.NumberOfCells {scroller.NumberOfCells}");
            if (scroller.NumberOfCells > 0)
            {
                scroller.JumpToDataIndex(index, 0.1f, 0, false, EnhancedScroller.TweenType.easeInCubic, 0);
                StartCoroutine(ForceScrollerRedraw());
                StartCoroutine(FocusCellView(index));
            }
        }


        /// <summary>
        /// Checks once per frame until the scroller stops tweening and scrolling, then runs the
        /// workaround only when the list has between 1 and 4 cells.
        /// </summary>
        protected IEnumerator ForceScrollerRedraw()
        {
            Log.Debug($"ViewControllerBase.ForceScrollerRedraw() scroller.StartDataIndex {scroller.StartDataIndex}, scroller.EndDataIndex {scroller.EndDataIndex}");

            while (scroller.IsTweening || scroller.IsScrolling)
            {
                yield return null;
            }

            //Note: this is to hack in EnhancedScroller not redrawing cellviews that have been moved to dirty cache.
            //[EnhancedScroller.DEBUG]: ReloadData() called while scroller still has animating/snapping tweens running. These will be killed, and clean-up should be handled in the tweenCompleteHandlers of the effected tween(s).
            //[EnhancedScroller.DEBUG]: Setting scroller content size to 200.
            //[EnhancedScroller.DEBUG]: Scroller has cells that need to be recycled.
            //[EnhancedScroller.DEBUG]: CreateDataCell dataIndex: 0, cellIndex: 0
            //[EnhancedScroller.DEBUG]: CreateDataCell dataIndex: 1, cellIndex: 1
            //[EnhancedScroller.DEBUG]: Cell 1 (type  (0)) has been recycled.
            //[EnhancedScroller.DEBUG]: This cell will be reused : 
            //[EnhancedScroller.DEBUG]: Cell 0 (type  (0)) has been recycled.
            //[EnhancedScroller.DEBUG]: This cell will be reused : 
            //[EnhancedScroller.DEBUG]: CreateDataCell dataIndex: 2, cellIndex: 0
            //[EnhancedScroller.DEBUG]: Reusable cell has been retrieved and will be reused at dataIndex 2 : 
            //[EnhancedScroller.DEBUG]: CreateDataCell dataIndex: 3, cellIndex: 1
            //[EnhancedScroller.DEBUG]: Reusable cell has been retrieved and will be reused at dataIndex 3 : 
            //
            //This is fixed as of 1.9.14
            //But still not fixed as of EnhancedScroller V2

            if (scroller.NumberOfCells > 0 && scroller.NumberOfCells < 5)
            {
                Log.Warning($"ViewControllerBase.ForceScrollerRedraw() bug work around, nudging StartDataIndex {scroller.StartDataIndex}, scroller.EndDataIndex {scroller.EndDataIndex}");
                // Calling the scroll rect's change handler directly makes the scroller process a
                // scroll event without any real movement.
                scroller._ScrollRect_OnValueChanged(Vector2.zero);
            }
        }


        #endregion

        #region event handlers
        /// <summary>
        /// A cell that goes inactive is reset so the scroller can reuse it without old content. A
        /// cell that is not a CellViewBase casts to null, and Reset would then throw.
        /// </summary>
        protected virtual void CellViewVisibilityChanged(EnhancedScrollerCellView cellView)
        {
            Log.Debug($"ViewControllerBase.CellViewVisibilityChanged(cellView: {cellView})");
            CellViewBase cell = cellView as CellViewBase;
            if (cellView.active)
            {
            }
            else
            {
                cell.Reset();
            }
        }

        #endregion

        #region private methods


        private ViewControllerState GetState()
        {
            return state;
        }


        /// <summary>
        /// Setting the same value again raises no event, so listeners see only real state changes.
        /// </summary>
        private void SetState(ViewControllerState value)
        {
            Log.Verbose($"ViewControllerBase.SetState(value: {value})");
            if (state != value)
            {
                state = value;
                Events.Raise(new ViewControllerStateEvent() {ViewController = this, State = state});

            }
        }
        #endregion

    }
}
