/*
 * Player setup screen whose OK handler logs the campaign builder and then moves on through
 * Game.SelectLevel().
 */
using BRIREVAN.Campaigns;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;
using BRIREVAN.Players;

namespace BRIREVAN.Screens
{
    public class PlayerConfigScreen : BRIREVAN.UI.Screen
    {
        //---------------------------------------------------
        public void OnOK()
        {
            Log.Debug(string.Format("PlayerConfigScreen.OnOK() this={0}, CampaignFactory.Builder={1}", this, CampaignFactory.Builder));
            Game.SelectLevel();
        }
    }
}
