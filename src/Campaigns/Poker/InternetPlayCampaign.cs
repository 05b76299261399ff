/*
 * Poker campaign with id C4 that behaves exactly like the LAN campaign apart from its id.
 */
using FullSerializer;
using UnityEngine;

namespace BRIREVAN.Campaigns.Poker {
    public class InternetPlayCampaign : LANPlayCampaign {
        public InternetPlayCampaign() {
        }

        protected override string GetId() => "C4";
    } // class

} // namespace
