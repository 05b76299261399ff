/*
 * At Awake, reads the campaign's level metadata. For each level with a LeaderboardId, it creates
 * two child GameObjects holding LeaderboardHandler components: a standard one, and a Perfect group
 * one whose id is the standard id plus "_Perfect". The captions set here are the labels
 * LeaderboardViewController shows in its title dropdown. During play it listens for
 * BoardLevelUpEvent and reports the player's campaign score to the current level's leaderboard
 * through AchievementManager.Instance.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;


using BRIREVAN.Achievements;
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Levels;
using BRIREVAN.SocialPlatforms;

namespace BRIREVAN.Leaderboards
{
    /// <summary>
    /// Pairs-up level achievements to leaderboards
    /// </summary>
    public class LevelLeaderboardLoader:BRIREVAN.Events.EventHandler
    {
        /// <summary>
        /// Campaign whose level metadata decides which leaderboards get created.
        /// </summary>
        public string campaignId = "C1";

        public AchievementManager Achievements { get { return AchievementManager.Instance; } }



        /// <summary>
        /// Handlers are built once, when this component wakes.
        /// </summary>
        protected virtual void Awake()
        {
            Log.Debug(string.Format("LevelLeaderboardLoader.Awake()"));

            CreateLeaderboards();
        }

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("LevelLeaderboard.SubscribeEvents()"));
            Events.AddListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("LevelLeaderboard.UnsubscribeEvents()"));
            Events.RemoveListener<BoardLevelUpEvent>(OnBoardLevelUp);
        }

        protected virtual void CreateLeaderboards()
        {
            Log.Debug(string.Format("LevelLeaderboardLoader.CreateLeaderboards()"));

            CampaignMetadata campaignMetadata = CampaignFactory.CampaignMetadata(campaignId);
            if (campaignMetadata != null)
            {
                Log.Debug(string.Format("LevelLeaderboardLoader.CreateLeaderboards() loaded campaignMetadata={0}", campaignMetadata));
                // Each level kind has its own running number in metadata order; the third Daily
                // level is captioned "D3 - " plus its caption, however many Campaign levels came
                // before it.
                int dailyCount = 0, workshopCount = 0, campaignCount = 0;
                foreach(LevelMetadata meta in campaignMetadata.Levels)
                {
                    Log.Verbose(string.Format("LevelLeaderboardLoader.CreateLeaderboards() metadata: {0}", meta));
                    // create leaderboard for Level based on Caption and LeaderboardId
                    if (!string.IsNullOrEmpty(meta.LeaderboardId))
                    {
                        // create primary leaderboard
                        GameObject lbGameObject = new GameObject();
                        // The standard handler's group is not set here, so it keeps whatever
                        // default LeaderboardHandler gives it.
                        LeaderboardHandler lbHandler = lbGameObject.AddComponent<LeaderboardHandler>();
                        lbHandler.description = new LeaderboardSerializer();
                        lbHandler.description.id = meta.LeaderboardId;
                        lbHandler.description.title = meta.Caption;
                        switch(meta.Kind)
                        {
                            case LevelKind.Daily:
                                dailyCount++;
                                lbHandler.description.caption = string.Format("D{0} - {1}", dailyCount, meta.Caption);
                                break;
                            case LevelKind.Workshop:
                                workshopCount++;
                                lbHandler.description.caption = string.Format("W{0} - {1}", workshopCount, meta.Caption);
                                break;
                            case LevelKind.Campaign:
                                campaignCount++;
                                lbHandler.description.caption = string.Format("C{0} - {1}", campaignCount, meta.Caption);
                                break;
                        }
                        // Levels with a design score get a TextMeshPro rich-text suffix with a
                        // bulls-eye glyph and the score in thousands; DesignScore 12500 shows as
                        // 12.5k.
                        if (meta.DesignScore > 0)
                        {
                            lbHandler.description.caption = string.Format("{0} <alpha=#BF><size=90%>{1}{2}k</size>", lbHandler.description.caption, Glyphs.BullsEye, (meta.DesignScore/1000f).ToString());
                        }
                        lbGameObject.name = string.Format("LeaderboardHandler{0}", meta.Id);
                        // Parenting under this object keeps the generated handlers together and
                        // destroys them with it.
                        lbGameObject.transform.parent = transform;

                        // create perfect leaderboard
                        GameObject perfectGameObject = new GameObject();
                        LeaderboardHandler perfectHandler = perfectGameObject.AddComponent<LeaderboardHandler>();
                        perfectHandler.group = LeaderboardGroup.Perfect;
                        perfectHandler.description = new LeaderboardSerializer();
                        // Same "{id}_Perfect" format as
                        // LeaderboardViewController.LeaderboardIdPerfect, which is how the view
                        // reaches this board when the perfect checkbox is on.
                        perfectHandler.description.id = string.Format("{0}_{1}", lbHandler.description.id, LeaderboardGroup.Perfect.ToString());
                        perfectHandler.description.title = lbHandler.description.title;
                        // Copies the finished caption, including any design-score suffix, so both
                        // variants carry the same label.
                        perfectHandler.description.caption = lbHandler.description.caption;
                        perfectGameObject.name = string.Format("{0}_{1}", lbGameObject.name, LeaderboardGroup.Perfect.ToString());
                        perfectGameObject.transform.parent = transform;
                    }
                }
            }
            else
            {
                Log.Error(string.Format("LevelLeaderboardLoader.CreateLeaderboards() failed to load metadata"));
            }
        }

        protected virtual void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            // Uses the campaign's level at the time of the event; a level without a LeaderboardId
            // reports nothing.
            string leaderboardId = e.Campaign.Level.LeaderboardId;
            Log.Debug(string.Format("LevelLeaderboardLoader.OnBoardLevelUp(e: {0}) leaderboardId={1}", e, leaderboardId));
            if (!string.IsNullOrEmpty(leaderboardId))
            {
                Achievements.ReportScore(e.Campaign.Player.Score, leaderboardId);
            }
        }
    }
}
