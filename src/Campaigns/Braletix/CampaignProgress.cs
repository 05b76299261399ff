using FullSerializer;
using BRIREVAN.Cloud;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Serializers;
using System;
using UnityEngine;
using System.Linq;

namespace BRIREVAN.Campaigns.Braletix {
    public class CampaignProgress : Campaigns.CampaignProgress {
        public CampaignProgress() {
        }

        public override void Save() {
            // Serializes the whole progress object, then stores it locally before queuing the
            // cloud sync.
            string json = JsonSerializer.Serialize(this, true);
            Settings.SetString(SettingsKey.Progress, json);
            Settings.Save();

            // The sync event holds the same Progress dictionary, not a snapshot taken at save
            // time.
            CampaignProgressSyncEvent e = new CampaignProgressSyncEvent(this);
            CloudManager.Instance.QueueMessage(e);
        }
        public override void OnGameLevelUp(GameStateEvent e) {
            Log.Debug($"Braletix.CampaignProgress.OnGameLevelUp({e})");
            if (!ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this)) {
                return;
            }
            // Braletix is special in that he has to be beat to level up
            // design scores also require beating Braletix
            string campaignId = e.Game.Campaign.Id;
            string levelId = e.Game.Campaign.Level.Id;
            int levelDesignScore = e.Game.Campaign.Level.DesignScore;
            // Assumes the current player is a Braletix player and that the last entry in Players is
            // Braletix; both casts throw otherwise.
            Players.Braletix.Player player = (Players.Braletix.Player)e.Game.Campaign.Player;
            Players.Braletix.Player braletix = (Players.Braletix.Player)e.Game.Campaign.Players.Last();
            // A design score also needs a strict win over Braletix; a tie earns nothing. Example:
            // design score 50, player 60, Braletix 60 gives no flag.
            if (player.Score >= levelDesignScore && player.Score > braletix.Score) {
                Log.Debug($"Braletix.CampaignProgress.OnGameLevelUp({e}) adding CampaignProgressFlags.DesignScore");
                AddFlag(campaignId, levelId, CampaignProgressFlags.DesignScore);
                // perfect if no Grabs or Sacrifices
                if (!player.PlayerStats.HasFlag(Players.Braletix.PlayerStats.Grab) && !player.PlayerStats.HasFlag(Players.Braletix.PlayerStats.Sacrifice)) {
                    Log.Debug($"Braletix.CampaignProgress.OnGameLevelUp({e}) adding CampaignProgressFlags.PerfectLevel");
                    AddFlag(campaignId, levelId, CampaignProgressFlags.PerfectLevel);
                }
            }
            // Level complete needs a strict win only; a player who wins below the design score
            // still completes the level.
            if (player.Score > braletix.Score && player.Score > braletix.Score) {
                const CampaignProgressFlags flag = CampaignProgressFlags.LevelComplete;
                Log.Debug($"CampaignProgress.OnGameLevelUp({e}) campaignId: {campaignId}, levelId: {levelId}, flag: {flag})");
                AddFlag(campaignId, levelId, flag);
            }
            else {
                Log.Debug($"Braletix.CampaignProgress.OnGameLevelUp({e}) player score {player.Score} did not exceed braletix score {braletix.Score}");
            }
            // Saves even when no flag was added, so a loss still writes and syncs.
            Save();
        }
    } // class
} // namespace
