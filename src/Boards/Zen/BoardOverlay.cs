/*
 * Adds Zen-specific overlay messages to the base overlay's game-state handling. On LevelUp it
 * shows the current poem's commentary after a short delay. On NewLevel it shows a one-off
 * completion message at levels 33, 65 and so on, at most once per overlay instance. Base handling
 * then runs for every state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BRIREVAN.Campaigns;
using BRIREVAN.Campaigns.Zen;
using BRIREVAN.Levels;
using BRIREVAN.Events;
using BRIREVAN.Extensions;
using BRIREVAN.Localization;

namespace BRIREVAN.Boards.Zen
{
    public class BoardOverlay : BRIREVAN.Boards.BoardOverlay 
    {
        private bool pathOfStonesComplete = false;

        public BoardOverlay() : base()
        {        
        }

        protected override void OnGameState(GameStateEvent e)
        {
            Log.Debug($"Zen.BoardOverlay.OnGameState({e})");

            switch (e.State)
            {
                case GameState.LevelUp:
                {                    
                    StartCoroutine(ShowPoemCommentary());
                    break;
                }                    

                case GameState.NewLevel:
                {
                    int n  = e.Game.Campaign.Level.Number;                   

                    // True for n = 33, 65, 97, …; for n = 33, (33 - 1) % 32 = 0, while n = 1 is
                    // excluded by n > 1.
                    if (n > 1 && ((n - 1) % 32) == 0) 
                    {
                        // The flag is never cleared here, so only the first qualifying level
                        // reached by this instance shows the message.
                        if (!pathOfStonesComplete) 
                        {
                            string message = LocalizedTextIO.Text(LocalizationKey.LevelUp, "The path of stones is complete\nand yet continues").Text;
                            Events.Raise(new BoardOverlayMessageEvent() { Message = message});
                            pathOfStonesComplete = true;                        
                        }
                    }

                    break;
                }
            }  

            // Base handling runs after the Zen-specific cases, for every state, including the ones
            // not handled above.
            base.OnGameState(e);
        }  

        protected virtual IEnumerator ShowPoemCommentary() 
        {
            Log.Debug($"Zen.BoardOverlay.ShowPoemCommentary()");
            
            // The 2.5 s delay lets the level-up sequence play before the commentary appears.
            yield return WaitFor.Seconds(2.5f);

            Events.Raise(new BoardOverlayMessageEvent() { Message = CampaignPoetry.Instance.Current.commentary});
        }
    }
}
