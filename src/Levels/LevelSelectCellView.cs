using FullSerializer;
using BRIREVAN.Events;
using UnityEngine;
using UnityEngine.UI;
using BRIREVAN.Campaigns;
using BRIREVAN.Commands;
using BRIREVAN.Scrollers;
using System;
using System.Collections.Generic;
using TMPro;

namespace BRIREVAN.Levels
{
    /// <summary>
    /// View cell used by LevelSelectScroller.
    /// </summary>
    public class LevelSelectCellView : CellViewBase
    {
        /// <summary>
        /// Level number/numbers list display.
        /// </summary>
        public Text levelCount;

        /// <summary>
        /// Reference to the level caption.
        /// </summary>
        public TMP_Text textCaption;

        /// <summary>
        /// Text that displays if the level is locked.
        /// </summary>
        public Text textLocked;

        /// <summary>
        /// Picture of the level icon.
        /// </summary>
        public Image levelIcon;

        /// <summary>
        /// Parent GameObject reference for all stars.
        /// </summary>
        public GameObject starContainer;

        /// <summary>
        /// Reference to star1 image.
        /// </summary>
        public Image stars1;

        /// <summary>
        /// Reference to star2 image.
        /// </summary>
        public Image stars2;

        /// <summary>
        /// Reference to star3 image.
        /// </summary>
        public Image stars3;

        /// <summary>
        /// Reference to play button.
        /// </summary>
        public BRIREVAN.UI.SelectableController buttonPlay;

        /// <summary>
        /// Level metadata.
        /// </summary>
        public LevelMetadata Metadata
        {
            get; set;
        }

        /// <summary>
        /// Override reset to update the user interface.
        /// </summary>
        public override void Reset()
        {
            Log.Debug($"LevelSelectCellView.Reset()");

            // clear reference
            Metadata = null;

            // hide UI
            textCaption.text = string.Empty;

            // hide text locked
            textLocked.gameObject.SetActive(false);

            levelCount.text = string.Empty;

            // set placeholder image
            levelIcon.sprite = LevelIcon.Icon(metadata: null);

            // disable the button
            buttonPlay.Interactable = false;

            // hide stars
            starContainer.SetActive(false);
            stars1.gameObject.SetActive(false);
            stars2.gameObject.SetActive(false);
            stars3.gameObject.SetActive(false);
        }

        /// <summary>
        /// Loads the level data and updates the user interface.
        /// </summary>
        /// <param name="level">Level/puzzle metadata to load.</param>
        /// <param name="levels">List of levels keyed by level.</param>
        /// <param name="campaignId">Campaign id used as a key for tracking progress.</param>
        public void AssignData(LevelMetadata level, List<LevelMetadata> levels, string campaignId)
        {
            Log.Debug($"LevelSelectCellView.AssignData(level: {level}, levels: {levels}, campaignId)");
           
            // handle to metadata (used when tapping play button)
            Metadata = level;

            // index number
            int levelCountInt = levels.Count;
            // IndexOf returns -1 when the level is not in the list, which shows "0/N". With
            // duplicates, the first position is used.
            int levelIndex = levels.IndexOf(level);
            int levelNumber = levelIndex + 1;
            levelCount.text = $"{levelNumber}/{levelCountInt}";

            // Update level caption display
            if (Metadata.DesignScore > 0)
            {
                // Same thousands format as the level name, 2500 showing as "2.5k".
                textCaption.text = $"{Metadata.Caption} <alpha=#BF><size=90%>{Glyphs.BullsEye}{(Metadata.DesignScore / 1000.0f).ToString()}k</size>";
            }
            else
            {
                textCaption.text = Metadata.Caption;
            }

            // update level icon
            levelIcon.sprite = LevelIcon.Icon(Metadata);

            // assign stars
            AssignStars(campaignId, level.Id);

            // enable button
            buttonPlay.Interactable = true;
        }

        /// <summary>
        /// Emit event to load/play the selected level.
        /// </summary>
        public void OnPlay()
        {
            Log.Debug($"LevelSelectCellView.OnPlay()");
            if (Metadata != null)
            {
                if (Metadata.Kind == LevelKind.Tutorial)
                {
                    // load the tutorial recording
                    EventManager.Instance.Raise(new CommandPlayerLoadEvent()
                    {
                        Handled = false,
                        LoadFromResource = true,
                        Filename = Metadata.Recording
                    });

                }
                else
                {
                    // play the selected level
                    EventManager.Instance.Raise(new GamePlayCommandEvent()
                    {
                        Handled = false,
                        ContentId = Metadata.Id
                    });
                }
            }
        }

        /// <summary>
        /// Assign stars based on campaign progress.
        /// </summary>
        /// <param name="campaignId">Campaign id.</param>
        /// <param name="levelId">Level id.</param>
        private void AssignStars(string campaignId, string levelId)
        {
            // Stars are shown only for non-tutorial levels that have been started. Each star
            // follows its own flag: stars3 for perfect, stars2 for design score, stars1 for
            // complete. A later star can therefore show without an earlier one.
            Log.Debug($"LevelSelectCellView.AssignStars(campaignId: {campaignId}, levelId: {levelId})");

            // no stars for tutorials
            if (Metadata.Kind != LevelKind.Tutorial && CampaignProgress.Instance.HasFlag(campaignId, levelId, CampaignProgressFlags.LevelStarted))
            {
                // activate the stars container
                starContainer.SetActive(true);

                // turn on perfect for each level played (first)
                if (CampaignProgress.Instance.HasFlag(campaignId, levelId, CampaignProgressFlags.PerfectLevel))
                {
                    stars3.gameObject.SetActive(true);
                }

                // turn on design score level played (second)
                if (CampaignProgress.Instance.HasFlag(campaignId, levelId, CampaignProgressFlags.DesignScore))
                {
                    stars2.gameObject.SetActive(true);
                }

                // turn on for each level played (third)
                if (CampaignProgress.Instance.HasFlag(campaignId, levelId, CampaignProgressFlags.LevelComplete))
                {
                    stars1.gameObject.SetActive(true);
                }
            }
            else
            {
                // deactivate the stars container
                starContainer.SetActive(false);
            }
        }
    }
}
