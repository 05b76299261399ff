/*
 * Start screen that adds an any-key listener on top of the base subscription and removes it again
 * on unsubscription. Its play handler chooses how a session begins, from the save state and
 * campaign setup.
 */
using System.Linq;
using BRIREVAN.Commands;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using UnityEngine;

namespace BRIREVAN.Screens
{
    public class StartScreen : BRIREVAN.UI.Screen
    {
        public GameObject textDemoMode;

        //---------------------------------------------------
        public override void SubscribeEvents()
        {
            Log.Verbose(string.Format("StartScreen.SubscribeEvents() this={0}", this));
            base.SubscribeEvents();

            Events.AddListener<InputAnyKeyDownEvent>(OnInputAnyKeyDown);
        }
        //---------------------------------------------------
        public override void UnsubscribeEvents()
        {
            Log.Verbose(string.Format("StartScreen.UnsubscribeEvents() this={0}", this));
            base.UnsubscribeEvents();

            Events.RemoveListener<InputAnyKeyDownEvent>(OnInputAnyKeyDown);
        }

        //---------------------------------------------------
        private void OnInputAnyKeyDown(InputAnyKeyDownEvent e)
        {
        }

        //---------------------------------------------------
        public void OnPlay()
        {
            Log.Debug(string.Format("StartScreen.OnPlay() this={0}", this));
            // Checks run in order. A save resumes play at once. With no campaign id, the first
            // level is entered and its campaign id recorded before play starts. A campaign whose
            // Count exceeds 1 opens the new-game menu. Otherwise the campaign with id "C1" is
            // selected.
            if(Game.HasSave())
            {
                Events.Raise(new GamePlayCommandEvent { Handled = false });
            }
            else if(string.IsNullOrEmpty(Game.CampaignId))
            {
                Log.Warning(string.Format("StartScreen.OnPlay() CampaignId not set, auto-starting first level."));
                // GotoLevelId runs before CampaignId is set. Levels.First() throws
                // InvalidOperationException when the campaign has no levels.
                Game.GotoLevelId(Game.Campaign.Levels.First().Id);
                Game.CampaignId = Game.Campaign.Id;
                Events.Raise(new GamePlayCommandEvent { Handled = false });
            }
            else if(Game.Campaign.Count > 1)
            {
                Events.Raise(new MenuOpenEvent { ScreenId = ScreenId.NewGame });
            }
            else
            {
                Game.SelectCampaign("C1");
            }
        }
    }
}
