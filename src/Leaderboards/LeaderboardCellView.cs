/*
 * Displays one leaderboard row inside a scroller, reading its entry from a shared score list at
 * the inherited dataIndex. It fills rank, name, score, move count and star images from that entry.
 * AssignData stores the list and kind and fills the row at once, and a ViewControllerState Ready
 * event fills it again from the stored list. Reset blanks the texts and hides every star, while
 * AssignStars only switches stars on, so a reused cell depends on Reset to clear stars left from
 * an earlier entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Scrollers;
using BRIREVAN.Events;
using BRIREVAN.UI;
using Newtonsoft.Json;

namespace BRIREVAN.Leaderboards
{
    public class LeaderboardCellView : CellViewBase
    {
        #region fields

        public Text textRank;

        public Text textUserId;

        public Text textScore;

        public Text textPlayback;

        /// <summary>
        /// Its Interactable state follows the score's HasRecording.
        /// </summary>
        public SelectableController buttonPlayback;

        // Stars
        public GameObject starContainer;
        public Image stars1;
        public Image stars2;
        public Image stars3;

        #endregion fields

        #region properties

        /// <summary>
        /// Shared by all cells; this cell reads only the entry at its dataIndex.
        /// </summary>
        public List<ILeaderboardScore> Scores
        {
            get;
            set;
        }

        public ILeaderboardScore Score
        {
            get
            {
                // Stays null when no list is set or dataIndex is past the end, and callers skip
                // their work on null.
                ILeaderboardScore score = null;

                if (Scores != null)
                {
                    if (dataIndex < Scores.Count)
                    {
                        score = Scores[dataIndex];
                    }
                }

                return score;
            }
        }

        public LeaderboardKind LeaderboardKind
        {
            get;
            set;
        }

        #endregion properties

        #region subscriptions

        public override void SubscribeEvents()
        {
            Log.Verbose($"LeaderboardCellView.SubscribeEvents()");
            base.SubscribeEvents();

            EventManager.Instance.AddListener<ViewControllerStateEvent>(OnViewControllerState);
        }

        public override void UnsubscribeEvents()
        {
            Log.Verbose($"LeaderboardCellView.UnsubscribeEvents()");
            base.UnsubscribeEvents();

            EventManager.Instance.RemoveListener<ViewControllerStateEvent>(OnViewControllerState);
        }

        protected virtual void OnViewControllerState(ViewControllerStateEvent e)
        {
            Log.Verbose($"LeaderboardCellView.OnViewControllerState({e})");

            switch (e.State)
            {
                // Ready refills the row from the stored list, so rows update without a new
                // AssignData call.
                case ViewControllerState.Ready:
                    DoAssignData();
                    break;

                // Fetching changes nothing.
                case ViewControllerState.Fetching:
                break;
            }
        }

        #endregion subscriptions

        #region methods

        public override void Reset()
        {
            Log.Verbose($"LeaderboardCellView.Reset()");

            textRank.text = string.Empty;
            textUserId.text = string.Empty;
            textScore.text = string.Empty;
            textPlayback.text = string.Empty;

            starContainer.SetActive(false);
            stars1.gameObject.SetActive(false);
            stars2.gameObject.SetActive(false);
            stars3.gameObject.SetActive(false);
        }

        /// <summary>
        /// Assigns a value to the data.
        /// </summary>
        /// <param name="_data">Data.</param>
        public void AssignData(List<ILeaderboardScore> scores, LeaderboardKind leaderboardKind)
        {
            Log.Verbose($"LeaderboardCellView.AssignData(score: {scores}, leaderboardKind: {leaderboardKind})");
            Scores = scores;
            LeaderboardKind = leaderboardKind;
            DoAssignData();
        }

        protected void DoAssignData()
        {
            Log.Verbose($"LeaderboardCellView.DoAssignData() dataIndex {dataIndex}");

            var score = Score;
            // A row that already shows this user name is left untouched, so its rank, score, stars
            // and moves are not rewritten.
            if ((score != null) && (textUserId.text != score.UserName))
            {
                Log.Debug($"LeaderboardCellView.DoAssignData() assigning score {score}, dataIndex {dataIndex}");

                textUserId.text = score.UserName;
                textRank.text = score.Rank.ToString();
                textScore.text = score.Value.ToString();
                buttonPlayback.Interactable = score.HasRecording;

                AssignStars();

                // Scores without a stored move count report DetailFieldMissing, and that is shown
                // as empty text.
                if (score.Moves != LeaderboardScore.DetailFieldMissing)
                {
                    textPlayback.text = $"{score.Moves}";
                }
                else
                {
                    textPlayback.text = string.Empty;
                }
            }
        }

        public void OnPlayback()
        {
            Log.Debug($"LeaderboardCellView.OnPlayback()");

            var score = Score;
            if (score != null)
            {
                // Start Show HUD Wait immediately, before the playback recording is requested
                EventManager.Instance.Raise(new BRIREVAN.Events.UI.MenuOpenEvent() { ScreenId = ScreenId.ModalWait });
                // Raised after the wait screen, carrying the kind and score that the playback
                // request needs.
                EventManager.Instance.Raise(new LeaderboardPlaybackScoreRecordingEvent() { Handled = false, LeaderboardKind = LeaderboardKind, LeaderboardScore = score });
            }
        }

        #endregion methods

        private void AssignStars()
        {
            Log.Verbose($"LevelSelectCellView.AssignStars()");

            // Star counts outside 1 to 3, including DetailFieldMissing for scores stored without
            // stars, hide the container. Lower counts never turn higher stars off; that is left to
            // Reset.
            int stars = Score.Stars;

            if (stars == 3)
            {
                stars3.gameObject.SetActive(true);
                stars2.gameObject.SetActive(true);
                stars1.gameObject.SetActive(true);
                starContainer.SetActive(true);
            }
            else if (stars == 2)
            {
                stars2.gameObject.SetActive(true);
                stars1.gameObject.SetActive(true);
                starContainer.SetActive(true);
            }
            else if (stars == 1)
            {
                stars1.gameObject.SetActive(true);
                starContainer.SetActive(true);
            }
            else
            {
                starContainer.SetActive(false);
            }
        }
    }
}
