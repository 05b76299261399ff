/*
 * Shows a paged, scrollable leaderboard for one level at a time. The level comes from the title
 * dropdown, the kind (local, global, global around the player, friends) from the type dropdown,
 * and the Perfect variant from the checkbox. Any change clears Scores and calls LoadPage, which
 * raises a LoadLeaderboardScoresEvent for a rank range. OnLoadLeaderboardScores takes the answered
 * event, sizes Scores to the total entry count with null placeholders, and drops each returned
 * score into its slot. The scroller shows Scores.Count cells. When a load ends or a visible cell
 * finds an empty slot, LoadNextPage requests the page around it, so pages keep arriving until the
 * visible rows are filled.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

using BRIREVAN.Achievements;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.Localization;
using BRIREVAN.SocialPlatforms;
using BRIREVAN.Steamworks;
using BRIREVAN.Scrollers;

namespace BRIREVAN.Leaderboards
{
    public class LeaderboardViewController:ViewControllerBase
    {
        /// <summary>
        /// Number of ranks asked for per request; LoadPage(0, true) asks for StartRange 1 and
        /// EndRange 20.
        /// </summary>
        const int pageSize = 20;

        public Toggle checkboxPerfectGame;
        public TMP_Dropdown dropdownTitle;
        public TMP_Dropdown dropdownType;
        public Image leaderboardImage;
        public GameObject gameObjectLeaderboardKind;

        /// <summary>
        /// Index into Leaderboards and also the selected dropdownTitle option; Initialize builds
        /// both from the same sorted list, so the two indices stay aligned.
        /// </summary>
        private int leaderboardIndex = 0;
        /// <summary>
        /// Selected dropdownType option; the LeaderboardKind getter maps it to a kind, so its
        /// numbering must match the order of the four options added in Initialize.
        /// </summary>
        private int leaderboardTypeIndex = 0;

        public string LeaderboardId { get { return Leaderboards[leaderboardIndex].id; }}
        /// <summary>
        /// Perfect-game boards use the standard id plus "_Perfect", the same format
        /// LevelLeaderboardLoader uses when it creates them; for example Level1 gives
        /// Level1_Perfect.
        /// </summary>
        public string LeaderboardIdPerfect { get { return string.Format("{0}_{1}", LeaderboardId, LeaderboardGroup.Perfect.ToString()); }}

        public LeaderboardKind LeaderboardKind 
        { 
            get
            {
                switch (leaderboardTypeIndex)
                {
                    case 0: return LeaderboardKind.Local;
                    case 1: return LeaderboardKind.Global;
                    case 2: return LeaderboardKind.GlobalMe;
                    case 3: return LeaderboardKind.Friends;
                    // An index outside 0 to 3 is logged and treated as Local, so callers still get
                    // a kind.
                    default: Log.Error(string.Format("LeaderboardViewController.LeaderboardKind unhandled leaderboardTypeIndex {0}", leaderboardTypeIndex)); return LeaderboardKind.Local;
                }
            }
        }

        public int CurrentLeaderboardIndex { get; set; }
        /// <summary>
        /// One slot per leaderboard entry, indexed by rank minus one; null marks a slot not yet
        /// loaded, which is what LoadNextPage and CellViewVisibilityChanged look for.
        /// </summary>
        public List<ILeaderboardScore> Scores { get; set; }
        public List<LeaderboardSerializer> Leaderboards { get; set; }

        protected override void Initialize()
        {
            Log.Debug(string.Format("LeaderboardViewController.Initialize() State {0}", State));
            
            base.Initialize();

            checkboxPerfectGame.isOn = false;

            Leaderboards = new List<LeaderboardSerializer>();

            // Only Standard group handlers become title entries; the Perfect variant of the same
            // board is reached through the checkbox and LeaderboardIdPerfect instead.
            foreach (LeaderboardHandler handler in AchievementManager.Instance.leaderboardHandlers.Values)
            {
                if (handler.group == LeaderboardGroup.Standard)
                {
                    LeaderboardSerializer leaderboard = handler.description;
                    Leaderboards.Add(leaderboard);
                }
            }
            // The title dropdown is filled from this sorted list below, so a dropdown value can be
            // used directly as an index into Leaderboards.
            Leaderboards = Leaderboards.OrderBy(l => l.caption, new AlphaNumericComparer()).ToList();

            // Preference order: the current campaign level's leaderboard, then the first board in
            // sorted order; it stays null when no boards exist.
            string leaderboardId = null;

            if ((Game != null) && (Game.Campaign != null))
            {
                Log.Debug(string.Format("LeaderboardViewController.Initialize() Game.Campaign.Level {0}", Game.Campaign.Level));
                leaderboardId = Game.Campaign.Level.LeaderboardId;
            }
            if (string.IsNullOrEmpty(leaderboardId))
            {
                LeaderboardSerializer firstLeaderboard = Leaderboards.FirstOrDefault();
                if (firstLeaderboard != null)
                {
                    leaderboardId = Leaderboards.First().id;
                    Log.Warning(string.Format("LeaderboardViewController.Initialize() assigning default leaderboardId {0} because current level doesn't have a LeaderboardId", leaderboardId));
                }
                else
                {
                    Log.Error(string.Format("LeaderboardViewController.Initialize() unable to define a default Leaderboard.Id"));
                }
            }

            dropdownType.options.Clear();
            dropdownType.options.Add(new TMP_Dropdown.OptionData(LocalizedTextIO.Text("LeaderboardKindLocal", "Local", true).Text));
            dropdownType.options.Add(new TMP_Dropdown.OptionData(LocalizedTextIO.Text("LeaderboardKindGlobal", "Global", true).Text));
            dropdownType.options.Add(new TMP_Dropdown.OptionData(LocalizedTextIO.Text("LeaderboardKindGlobalMe", "Global Me", true).Text));
            dropdownType.options.Add(new TMP_Dropdown.OptionData(LocalizedTextIO.Text("LeaderboardKindFriends", "Friends", true).Text));
            if (SteamManager.Online)
            {
                // default to Global Leaderboard up when connected to Steam backend
                leaderboardTypeIndex = (int)LeaderboardKind.Global;
            }
            dropdownType.value = leaderboardTypeIndex;
            dropdownType.RefreshShownValue();

            // Starting at 0 means the first sorted board is shown when leaderboardId matches no
            // entry or is null.
            leaderboardIndex = 0;
            dropdownTitle.options.Clear();
            for (int i = 0; i < Leaderboards.Count; i++)
            {
                Log.Debug(string.Format("LeaderboardViewController.Initialize() adding dropdown option for Leaderboards[{0}]={1}", i, Leaderboards[i]));
                dropdownTitle.options.Add(new TMP_Dropdown.OptionData(Leaderboards[i].caption));
                if (Leaderboards[i].id == leaderboardId)
                {
                    Log.Debug(string.Format("LeaderboardViewController.Initialize() found leaderboard id {0}, assigning leaderboardIndex {1}", leaderboardId, leaderboardIndex));
                    leaderboardIndex = i;
                }
            }
            dropdownTitle.value = leaderboardIndex;
            dropdownTitle.RefreshShownValue();

            // An empty list makes the first OnLoadLeaderboardScores see Count 0 and size the list.
            Scores = new List<ILeaderboardScore>();
        }

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("LeaderboardViewController.SubscribeEvents()"));

            base.SubscribeEvents();

            // LoadPage raises this same event type, and answered results are processed by
            // OnLoadLeaderboardScores; the listener must be removed in UnsubscribeEvents to avoid
            // handling events after this view is gone.
            Events.AddListener<LoadLeaderboardScoresEvent>(OnLoadLeaderboardScores);
        }

         public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("LeaderboardViewController.UnsubscribeEvents()"));

            base.UnsubscribeEvents();

            Events.RemoveListener<LoadLeaderboardScoresEvent>(OnLoadLeaderboardScores);
        }

        protected virtual void ToggleDropdown(TMP_Dropdown dropdown)
        {
            bool hide = false;
            // The list is taken to be open when a ScrollRect under the dropdown is active in the
            // hierarchy; if none is found, the dropdown is shown.
            UnityEngine.UI.ScrollRect scrollRect = dropdown.GetComponentInChildren<UnityEngine.UI.ScrollRect>();
            Log.Debug(string.Format("LeaderboardViewController.ToggleDropdown() scrollRect {0}", scrollRect));
            if ((scrollRect != null) && (scrollRect.gameObject.activeInHierarchy))
            {
                hide = true;
            }
            if (hide)
            {
                dropdown.Hide();
            }
            else
            {
                dropdown.Show();
            }
        }

        /// <summary>
        /// Action3 opens or closes the title list; Action4 and Action5 below do the same for the
        /// type list and flip the perfect-game checkbox.
        /// </summary>
        protected override void OnAction3()
        {
            Log.Debug(string.Format("LeaderboardViewController.OnAction3()"));
            base.OnAction3();
            ToggleDropdown(dropdownTitle);
        }

        protected override void OnAction4()
        {
            Log.Debug(string.Format("LeaderboardViewController.OnAction4()"));
            base.OnAction4();
            ToggleDropdown(dropdownType);
        }

        protected override void OnAction5()
        {
            Log.Debug(string.Format("LeaderboardViewController.OnAction5()"));
            base.OnAction5();
            checkboxPerfectGame.isOn = !checkboxPerfectGame.isOn;
        }

        protected override void Clear()
        {
            Log.Debug(string.Format("LeaderboardViewController.Clear()"));
            base.Clear();
            // Emptying Scores before ReloadData(0) shows zero cells and makes the next result
            // rebuild the list from scratch.
            Scores.Clear();
            scroller.ReloadData(0);
        }

        protected override void Refresh()
        {
            Log.Debug(string.Format("LeaderboardViewController.Refresh()"));
            base.Refresh();
            // Refresh requests the first page without clearing Scores; if the total entry count is
            // unchanged, existing slots are kept and the new page overwrites its own slots.
            State = ViewControllerState.Fetching;
            leaderboardImage.sprite = LevelIcon.IconByLeaderboardId(LeaderboardId);

            LoadPage(0, true);
        }

        private void OnLoadLeaderboardScores(LoadLeaderboardScoresEvent e)
        {
            // LoadPage raises this event type with Handled false, so unanswered requests are
            // skipped here and only answered ones are processed.
            if (e.Handled)
            {
                Log.Debug(string.Format("LeaderboardViewController.OnLoadLeaderboardScores({0})", e));
                bool gatherCount = false;

                if (e.Leaderboard != null)
                {
                    // Global is accepted whatever kind is selected, because LoadPage switches a
                    // GlobalMe request to Global once Scores has entries.
                    if ((LeaderboardKind == e.Leaderboard.kind) ||
                        (e.Leaderboard.kind == LeaderboardKind.Global)) // support display of a default leaderboard - find the corresponding local leaderboard and use it
                    {
                        // The list is resized on the first result or when the total changes. For
                        // example, TotalEntries 150 gives 150 null slots, and later pages with the
                        // same total fill slots without discarding earlier ones.
                        if ((Scores.Count == 0) || (Scores.Count != e.TotalEntries))
                        {
                            gatherCount = true;
                            Scores = new List<ILeaderboardScore>(e.TotalEntries);
                            for(int i = 0; i < e.TotalEntries; i++) 
                            {
                                Scores.Add(null);
                            }
                        }
                        // store the original LeaderboardId (pay attention to Perfect leaderboards
                        string originalLeaderboardId = e.Id.Replace("_"+LeaderboardGroup.Perfect.ToString(), string.Empty);
                        // The icon uses the id with "_Perfect" removed, so perfect and standard
                        // views show the same level icon; Level1_Perfect becomes Level1.
                        leaderboardImage.sprite = LevelIcon.IconByLeaderboardId(originalLeaderboardId);

                        for (int i = 0; i < e.Leaderboard.scores.Count; i++)
                        {
                            int scoresIndex;
                            ILeaderboardScore score = e.Leaderboard.scores[i];
                            /* 
                            Local & Global - the rank returned by BRIREVAN.Achievements.PlayerScore is the actual 1 based rank of the score.
                                It is stored here in a 0 based index where array position should be the same as rank - 1, however in testing and some weird rank arrays,
                                checking for assignment should find the actual array position and ensure values are grabbed.
                            */

                            if (e.Leaderboard.kind == LeaderboardKind.Friends)
                            {
                                // friends leaderboard returns a rank which has been adjusted by Steam for order within a select set of players, so we need to rely on index
                                scoresIndex = i;
                            }
                            else
                            {
                                // Rank is 1-based, so rank 21 lands in Scores[20].
                                scoresIndex = score.Rank - 1;
                            }
                            // Ranks past TotalEntries are logged and dropped instead of growing
                            // the list.
                            if (scoresIndex < Scores.Count)
                            {
                                // 1 + e.StartRange + i - 1 is the requested rank 
                                Scores[scoresIndex] = score;
                            }
                            else
                            {
                                Log.Error(string.Format("LeaderboardViewController.OnLoadLeaderboardScores({0}) score.Rank {1} outside of Scores range", e, score.Rank));
                            }
                        }

                        // Only after a resize is the scroller reloaded and a row selected; later
                        // pages only update data, which cells read when CellViewVisibilityChanged
                        // runs.
                        if (gatherCount)
                        {
                            Log.Debug(string.Format("LeaderboardViewController.OnLoadLeaderboardScores({0}) requesting scroller.ReloadData() on first page of scores", e));
                            scroller.ReloadData(0);

                            int startIndex = 0;
                            if ((e.Leaderboard.scores.Count > 0) && (e.Leaderboard.kind != LeaderboardKind.Friends))
                            {
                                // Selects the row of the first returned entry; a page starting at
                                // rank 41 selects index 40, while Friends results and empty pages
                                // select row 0.
                                startIndex = e.Leaderboard.scores[0].Rank - 1;
                            }
                            SelectIndex(startIndex);
                        }
                    }
                    else
                    {
                        Log.Error(string.Format("LeaderboardViewController.OnLoadLeaderboardScores({0}) expected LeaderboardKind {1}", e, LeaderboardKind));
                    }
                }
                else
                {
                    Log.Warning(string.Format("LeaderboardViewController.OnLoadLeaderboardScores({0}) no Leaderboard received from sender. Services may not be available", e));
                }
                // Ready is set even when the result was rejected or empty, so that the guard in
                // LoadNextPage can pass.
                State = ViewControllerState.Ready;
                if (e.TotalEntries > 0)
                {
                    // This chains the loading. LoadNextPage requests the next missing visible
                    // page, its answer reaches this handler again, and the cycle repeats until no
                    // visible slot is null.
                    StartCoroutine(LoadNextPage());
                }
            }
        }

        public void OnLeaderboardGroupPerfect(Toggle sender)
        {
            // Only Loading blocks the change; during Fetching it goes through and raises another
            // request.
            if (State == ViewControllerState.Loading)
            {
                Log.Debug(string.Format("LeaderboardViewController.OnLeaderboardGroupPerfect(sender: {0}) skipping due to State {1}", sender, State));
                return;
            }
            Log.Debug(string.Format("LeaderboardViewController.OnLeaderboardGroupPerfect(sender: {0}) isOn", sender));

            Clear();
            LoadPage(0, true);
        }

        public void OnTitle(TMP_Dropdown sender)
        {
            if (State == ViewControllerState.Loading)
            {
                Log.Debug(string.Format("LeaderboardViewController.OnTitle() skipping OnTitle due to State {0}", State));
                return;
            }
            if (sender.value != leaderboardIndex)
            {
                Log.Debug(string.Format("LeaderboardViewController.OnTitle(sender: {0}) sender.value={1}, Leaderboards.Count={2}", sender, sender.value, Leaderboards.Count));
                // A value at or past Leaderboards.Count is logged and ignored, leaving the current
                // board selected.
                if (sender.value < Leaderboards.Count)
                {
                    leaderboardIndex = sender.value;
                    leaderboardImage.sprite = LevelIcon.IconByLeaderboardId(LeaderboardId);
                    Clear();
                    LoadPage(0, true);
                }
                else
                {
                    Log.Error(string.Format("LeaderboardViewController.OnTitle(sender: {0}) sender.value={1} failed to find leaderboard", sender, sender.value)); 
                }
            }
        }

        public void OnType(TMP_Dropdown sender)
        {
            if (State == ViewControllerState.Loading)
            {
                Log.Debug(string.Format("LeaderboardViewController.OnType() skipping OnTitle due to State {0}", State));
                return;
            }
            if (sender.value != leaderboardTypeIndex)
            {
                Log.Debug(string.Format("LeaderboardViewController.OnType(sender: {0}) sender.value {1}, leaderboardTypeIndex {2} requesting new scores", sender, sender.value, leaderboardTypeIndex)); 
                leaderboardTypeIndex = sender.value;
                Clear();
                LoadPage(0, true);
            }
        }

        /// <summary>
        /// Requests one page of ranks around the 0-based slot startIndex. Paging down starts at
        /// that slot: startIndex 40 gives ranks 41 to 60. Paging up ends just after it: startIndex
        /// 40 gives StartRange 20 and EndRange 41. Near the top the start is clamped: startIndex 5
        /// gives 1 to 22.
        /// </summary>
        public void LoadPage(int startIndex = 0, bool pageDown = true)
        {
            Log.Debug(string.Format("LeaderboardViewController.LoadPage(startIndex: {0}, pageDown: {1})", startIndex, pageDown));

            State = ViewControllerState.Fetching;
            string leaderboardId = LeaderboardId;
            // When the checkbox is on, the request uses the Perfect variant id of the same board.
            if (checkboxPerfectGame.isOn == true)
            {
                leaderboardId = LeaderboardIdPerfect;
            }
            LoadLeaderboardScoresEvent e = new LoadLeaderboardScoresEvent(leaderboardId, LeaderboardKind);
            e.Handled = false;
            if(pageDown)
            {
                e.StartRange = startIndex + 1;
                e.EndRange = startIndex + pageSize;
            }
            else
            {
                e.StartRange = Mathf.Max(startIndex - pageSize, 1);
                e.EndRange = e.StartRange + pageSize + 1;

            }
            // After the first GlobalMe page has sized Scores, later pages are requested as Global
            // with the range set above. OnLoadLeaderboardScores accepts Global regardless of the
            // selected kind.
            if((Scores.Count > 0) && (LeaderboardKind == LeaderboardKind.GlobalMe))
            {
                e.Kind = LeaderboardKind.Global;
            }
            Events.Raise(e);
        }
        public IEnumerator LoadNextPage()
        {
            Log.Debug(string.Format("LeaderboardViewController.LoadNextPage()"));

            // The Ready guard, together with switching to Fetching before the yield, keeps a
            // second coroutine started in the same frame from issuing a duplicate request.
            if ((State == ViewControllerState.Ready) && (scroller.NumberOfCells > 0) && (Scores.Count > 0))
            {
                State = ViewControllerState.Fetching;
                // Waits one frame before reading the scroller's visible data range.
                yield return null;

                int startIndex = -1;
                bool pageDown = true;
                // Scans the visible data indices from first to last and stops at the first null
                // slot.
                for(int i = scroller.StartDataIndex; i <= scroller.EndDataIndex; i++)
                {    
                    if (i < Scores.Count)
                    {
                        ILeaderboardScore score = Scores[i];
                        if (score == null)
                        {
                            startIndex = i;
                            Log.Debug(string.Format("LeaderboardViewController.LoadNextPage() found a null score at i {0}, startIndex {1}", i, startIndex));
                            // A null score implies it has not been loaded
                            int nextIndex = i + 1;
                            // If the following slot is already loaded, the page is requested
                            // upward, ending at this slot; a null at 40 with 41 loaded calls
                            // LoadPage(40, false), which asks for ranks 20 to 41.
                            if ((nextIndex) < Scores.Count)
                            {
                                // load the next page up if there is a score for the row above this one
                                score = Scores[nextIndex];
                                if (score != null)
                                {
                                    pageDown = false;
                                }
                            }
                            break;
                        }
                    }
                    else
                    {
                        Log.Error(string.Format("LeaderboardViewController.LoadNextPage() attempt to read out of range index {0}", i));
                    }
                }
                // When no visible slot is null, state returns to Ready without a request, which
                // ends the chain.
                if (startIndex > -1)
                {
                    LoadPage(startIndex, pageDown);
                }
                else
                {
                    Log.Debug(string.Format("LeaderboardViewController.LoadNextPage() did not find any visible data cells that need data"));
                    State = ViewControllerState.Ready;
                }
            }
            else
            {
                Log.Debug(string.Format("LeaderboardViewController.LoadNextPage() ignoring call due to State {0} or scroller.NumberOfCells==0 or Scores.Count==0", State));
            }
	    }


        #region EnhancedScroller Handlers
        // returns the number of cells to be displayed
        public override int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller scroller)
        {
            // The count includes null placeholders, so the scroller is as long as TotalEntries
            // before every page has loaded.
            if (Scores == null)
                return 0;

            return Scores.Count;
        }

        // returns the specific cell view for each cell
        public override EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            Log.Verbose(string.Format("LeaderboardViewController.GetCellView(scroller: {0}, dataIndex: {1}, cellIndex: {2})", scroller, dataIndex, cellIndex));
            LeaderboardCellView cellView = scroller.GetCellView(cellViewPrefab) as LeaderboardCellView;

            // name the game object to make it easier to see in the inspector
            cellView.name = "Cell " + dataIndex.ToString();

            // return our populated cell
            return cellView;
        }

        protected override void CellViewVisibilityChanged(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellView)
        {
            Log.Debug(string.Format("ViewControllerBase.CellViewVisibilityChanged(cellView: {0})", cellView));
            LeaderboardCellView view = cellView as LeaderboardCellView;
            // On becoming visible, the cell gets the whole Scores list and the current kind. An
            // unloaded slot starts LoadNextPage, whose guards drop the call if a fetch is already
            // running.
            if (cellView.active)
            {
                ILeaderboardScore score = null;
                if (view.dataIndex < Scores.Count)
                {
                    score = Scores[view.dataIndex];
                }
                else
                {
                    Log.Error(string.Format("LeaderboardViewController.CellViewVisibilityChanged({0}) view.dataIndex {1} outside of Scores range", cellView, view.dataIndex));
                }

                view.AssignData(Scores, LeaderboardKind);
                if ((score == null) && (Scores.Count > 0))
                {
                    StartCoroutine(LoadNextPage());
                }
            }
            else
            {
                // Cells leaving view are reset so recycled views do not keep stale data.
                view.Reset();
            }
        }
        
        #endregion
    }
}
