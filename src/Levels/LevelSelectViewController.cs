/*
 * Lists the levels of the current campaign, filtered by one level kind, in a recycling
 * EnhancedScroller. A set of toggles chooses the kind. Initialize takes the starting kind and
 * level from the campaign's current level and turns on the matching toggle. Each toggle's
 * value-changed handler, and the Action3 and Action4 shortcuts that go through the toggles, set
 * LevelKind and call AssignLevels. AssignLevels empties Levels through Clear, refills it from the
 * campaign metadata, reloads the scroller and selects the current level's cell. The scroller reads
 * Levels back through GetNumberOfCells and GetCellView, so Levels is the state all these paths
 * share.
 */
using EnhancedUI.EnhancedScroller;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Localization;
using BRIREVAN.Scrollers;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Products;

namespace BRIREVAN.Levels
{
    public class LevelSelectViewController : ViewControllerBase
    {
        /// <summary>
        /// The OnLevelKind handlers below are marked for these toggles' value-changed events;
        /// Initialize and the Action overrides change the kind by setting isOn on them.
        /// </summary>
        public Toggle checkboxTutorial;
        public Toggle checkboxCampaign;
        public Toggle checkboxDaily;
        public Toggle checkboxWorkshop;
        public TextMeshProUGUI textLevelKindDescription;

        public LevelSelectViewController() : base() { }

        // convenience
        public string CampaignId
        {
            // Falls back to the fixed id "C1" with a warning whenever Game or its Campaign is
            // null, so AssignLevels and every cell view still receive an id.
            get
            {
                if (Game != null && Game.Campaign != null)
                {
                    return Game.Campaign.Id;
                }
                else
                {
                    Log.Warning($"LevelSelectViewController.CampaignId() returning fixed CampaignId 'C1'. This should only happen when run in the IDE.");
                    return "C1"; // temp for testing under the IDE
                }
            }
        }

        /// <summary>
        /// Filtered list backing the scroller, rebuilt by AssignLevels. It is created in Initialize
        /// and is null before then, which GetNumberOfCells guards against.
        /// </summary>
        public List<LevelMetadata> Levels { get; set; }
        public LevelKind LevelKind { get; set; }
        /// <summary>
        /// Id of the level to preselect. It stays null when there is no campaign, so AssignLevels
        /// then selects the first cell.
        /// </summary>
        public string LevelId { get; set; }

        #region Lifecycle
        protected override void OnEnable()
        {
            Log.Debug($"LevelSelectViewController.OnEnable()");
            base.OnEnable();
            // The workshop toggle is hidden every time the view is enabled, after the base enable
            // logic runs.
            checkboxWorkshop.gameObject.SetActive(false);
        }

        protected override void Initialize()
        {
            Log.Debug($"LevelSelectViewController.Initialize()");
            base.Initialize();

            // Must exist before the switch below, because turning a toggle on can reach
            // AssignLevels, which clears and fills this list.
            Levels = new List<LevelMetadata>();

            // these can be null in the scene editor
            if (Game.Campaign != null)
            {
                // Starts on the kind and id of the campaign's current level, so that level is
                // preselected in the list.
                LevelKind = Game.Campaign.Level.Kind;
                LevelId = Game.Campaign.Level.Id;
            }
            else
            {
                // Without a campaign the campaign kind is the default, and LevelId is left unset.
                LevelKind = LevelKind.Campaign;
            }

            // Turning the matching toggle on can run its handler. Those handlers return early
            // while State is Loading, and the AssignLevels call below fills the list in any case.
            // Any kind without its own case, Campaign included, lands on the campaign toggle.
            switch (LevelKind)
            {
                case LevelKind.Tutorial:
                    checkboxTutorial.isOn = true;
                    break;
                case LevelKind.Daily:
                    checkboxDaily.isOn = true;
                    break;
                case LevelKind.Workshop:
                    checkboxWorkshop.isOn = true;
                    break;
                default:
                    checkboxCampaign.isOn = true;
                    break;
            }

            AssignLevels();
            // Set after AssignLevels, which already sets Ready when metadata loads, so the view
            // ends Ready even when the metadata failed to load.
            State = ViewControllerState.Ready;
        }

        protected override void Refresh()
        {
            Log.Debug($"LevelSelectViewController.Refresh()");
            base.Refresh();
        }

        public override void SubscribeEvents()
        {
            Log.Debug($"LevelSelectViewController.SubscribeEvents()");
            base.SubscribeEvents();
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"LevelSelectViewController.UnsubscribeEvents()");
            base.UnsubscribeEvents();
        }

        
        protected override void OnAction3()
        {
            Log.Debug($"LevelSelectViewController.OnAction3()");
            base.OnAction3();

            // Switches to campaign levels by turning the toggle on and letting its handler reload,
            // rather than setting LevelKind here.
            checkboxCampaign.isOn = true;
        }

        protected override void OnAction4()
        {
            Log.Debug($"LevelSelectViewController.OnAction4()");
            base.OnAction4();

            // Same as OnAction3, for daily levels.
            checkboxDaily.isOn = true;
        }
        #endregion Lifecycle

        #region UnityEvent handlers
        // on_value_changed
        public void OnLevelKindTutorial(Toggle sender)
        {
            // Value changes while loading are ignored, so toggles set in code during that time do
            // not trigger a reload.
            if (State == ViewControllerState.Loading)
            {
                Log.Debug($"LevelSelectViewController.OnLevelKindTutorial(sender: {sender}) skipping due to State {State}");
                return;
            }

            // The event also fires when this toggle turns off; only the toggle turning on sets the
            // kind and reloads.
            if (sender.isOn)
            {
                Log.Debug($"LevelSelectViewController.OnLevelKindTutorial(sender: {sender}) isOn");
                textLevelKindDescription.text = LocalizedTextIO.Text(LocalizationKey.LevelKindDescriptionTutorial, "how to play").Text;
                LevelKind = LevelKind.Tutorial;
                // Built-in kinds clear NoDataURL; only the workshop handler sets it.
                NoDataURL = null;
                // State stays Fetching until AssignLevels sets it back to Ready, and it stays
                // Fetching if the metadata fails to load.
                State = ViewControllerState.Fetching;
                AssignLevels();
            }
        }

        // on_value_changed
        public void OnLevelKindCampaign(Toggle sender)
        {
            if (State == ViewControllerState.Loading)
            {
                Log.Debug($"LevelSelectViewController.OnLevelKindCampaign(sender: {sender}) skipping due to State {State}");
                return;
            }

            if (sender.isOn)
            {
                Log.Debug($"LevelSelectViewController.OnLevelKindCampaign(sender: {sender}) isOn");
                textLevelKindDescription.text = LocalizedTextIO.Text(LocalizationKey.LevelKindDescriptionCampaign, "handcrafted puzzles").Text;
                LevelKind = LevelKind.Campaign;
                NoDataURL = null;
                State = ViewControllerState.Fetching;
                AssignLevels();
            }
        }

        // on_value_changed
        public void OnLevelKindDaily(Toggle sender)
        {
            if (State == ViewControllerState.Loading)
            {
                Log.Debug($"LevelSelectViewController.OnLevelKindDaily(sender: {sender}) skipping due to State {State}");
                return;
            }

            if (sender.isOn)
            {
                Log.Debug($"LevelSelectViewController.OnLevelKindDaily(sender: {sender}) isOn");
                textLevelKindDescription.text = LocalizedTextIO.Text(LocalizationKey.LevelKindDescriptionDaily, "freshly randomized each day").Text;
                LevelKind = LevelKind.Daily;
                NoDataURL = null;
                State = ViewControllerState.Fetching;
                AssignLevels();
            }
        }

        // on_value_changed
        public void OnLevelKindWorkshop(Toggle sender)
        {
            if (State == ViewControllerState.Loading)
            {
                Log.Debug($"LevelSelectViewController.OnLevelKindWorkshop(sender: {sender}) skipping due to State {State}");
                return;
            }
            if (sender.isOn)
            {
                Log.Debug($"LevelSelectViewController.OnLevelKindWorkshop(sender: {sender}) isOn");
                textLevelKindDescription.text = LocalizedTextIO.Text(LocalizationKey.LevelKindDescriptionCustom, "ubuild 'em TM custom levels").Text;
                LevelKind = LevelKind.Workshop;
                // Workshop levels point NoDataURL at the level editor URL taken from the product
                // settings.
                NoDataURL = Product.Instance.ProductSettings.urlLevelEditor;
                State = ViewControllerState.Fetching;
                AssignLevels();
            }
        }

        #endregion UnityEvent handlers

        protected void AssignLevels()
        {
            Log.Debug($"LevelSelectViewController.AssignLevels() State {State}, LevelKind {LevelKind}, NoDataURL {NoDataURL}");
            // Clear empties Levels and the scroller first, so a failed metadata load leaves an
            // empty list rather than the previous kind's levels.
            Clear();
            var selectedIndex = 0;

            var campaignMetadata = CampaignFactory.CampaignMetadata(CampaignId);
            if (campaignMetadata != null)
            {
                Log.Debug($"LevelSelectViewController.AssignLevels() loaded campaignMetadata={campaignMetadata}");

                // index counts only levels of the chosen kind, so selectedIndex is a position in
                // the filtered list. Example: levels [T1 Tutorial, C1 Campaign, C2 Campaign], kind
                // Campaign and LevelId "C2". T1 is skipped, C1 gets 0 and C2 gets 1, so
                // selectedIndex is 1. If no id matches, it stays 0 and the first cell is selected.
                var index = 0;
                foreach (var level in campaignMetadata.Levels)
                {
                    if (level.Kind == LevelKind)
                    {
                        // Each entry is a new LevelMetadata built from the level's compact JSON,
                        // not the campaign's own object.
                        Levels.Add(new LevelMetadata(level.Serialize(false)));
                        if (!string.IsNullOrEmpty(LevelId) && level.Id == LevelId)
                        {
                            selectedIndex = index;
                        }
                        index++;
                    }
                }

                // Reloading makes the scroller read the new count and cells through
                // GetNumberOfCells and GetCellView before a cell is selected.
                scroller.ReloadData();

                State = ViewControllerState.Ready;

                // Skips selection when the chosen kind has no levels.
                if (scroller.NumberOfCells > 0 && selectedIndex < scroller.NumberOfCells)
                {
                    SelectIndex(selectedIndex);
                }
            }
            else
            {
                Log.Error($"LevelSelectViewController.AssignLevels() failed to load metadata");
            }
        }

        protected override void Clear()
        {
            Log.Debug($"LevelSelectViewController.Clear()");
            base.Clear();
            Levels.Clear();
            // Reloads so the scroller shows no cells while the list is empty.
            scroller.ReloadData();
        }

        #region ScrollerBase
        public override int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Levels is null until Initialize creates it, and the scroller then sees zero cells.
            return Levels == null ? 0 : Levels.Count;
        }

        public override EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Cells are recycled by the scroller from cellViewPrefab. Each one receives its own
            // entry, the whole filtered list and the campaign id.
            LevelSelectCellView cellView = scroller.GetCellView(cellViewPrefab) as LevelSelectCellView;
            var data = Levels[dataIndex];
            cellView.AssignData(data, Levels, CampaignId);
            return cellView;
        }

        #endregion ScrollerBase

    }
}
