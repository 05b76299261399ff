/*
 * Poker campaign with id C3 that builds like the local-play campaign. Its move-resolved and
 * controller-initialized handlers only log and do not call the base versions, so the base handling
 * does not run.
 */
using FullSerializer;
using BRIREVAN.Events;
using UnityEngine;

namespace BRIREVAN.Campaigns.Poker {
    public class LANPlayCampaign : LocalPlayCampaign {
        public LANPlayCampaign() {
        }

        protected override string GetId() => "C3";

        protected override void OnMoveResolved(MoveResolvedEvent e) {
            Log.Debug($"LANPlayCampaign.OnMoveResolvedEvent({e})");
        }

        protected override void OnGameControllerInitialized(GameControllerInitializedEvent e) {
            Log.Debug($"GameManager.OnGameControllerInitialized({e}");
        }
    } // class

} // namespace
