/*
 * Drives the campaign progress bar by raising a ProgressBarUpdateEvent on the Ready and NewLevel
 * states. It uses one segment per campaign level and lights as many segments as the current
 * level's Number. For example, 5 levels with Number 3 light 3 of 5 segments. Subclasses override
 * UpdateProgressBar to count something else while keeping this subscription.
 */
using BRIREVAN.Events;
using BRIREVAN.Events.UI;
using BRIREVAN.Levels;
using BRIREVAN.UI;

namespace BRIREVAN.Campaigns {
    /// <summary>
    /// COULD BE A PROBAR THAT SPEEDOMETERS, ETC. DERIVED FROM
    /// </summary>
    public class CampaignProgressBar : EventHandler {
        public CampaignProgressBar() { 
        }

        /// <summary>
        /// Read at each update rather than stored, so it always gives the campaign's current level.
        /// </summary>
        public ILevel Level => Game.Campaign.Level;

        #region IEventHandler
        public override void SubscribeEvents() {
            Log.Debug($"CampaignProgressBar.SubscribeEvents() this={this}");
            this.Events.AddListener<GameStateEvent>(OnGameState);
        }

        public override void UnsubscribeEvents() {
            Log.Debug($"CampaignProgressBar.UnsubscribeEvents() this={this}");
            this.Events.RemoveListener<GameStateEvent>(OnGameState);
        }

        protected virtual void OnGameState(GameStateEvent e) {
            switch (e.State) {
                // All other game states leave the bar as it is.
                case GameState.Ready:
                case GameState.NewLevel: {
                    UpdateProgressBar();
                    break;
                }
                default:
                break;
            }
        }
        #endregion // IEventHandler

        protected virtual void UpdateProgressBar() {
            Log.Debug($"CampaignProgressBar.UpdateProgressBar() Campaign.Levels.Count={Game.Campaign.Levels.Count}, Campaign.Level.Number={Game.Campaign.Level.Number}, this={this}");
            EventManager.Instance.Raise(new ProgressBarUpdateEvent() {
                Sender = this,
                Id = ProgressBarId.CampaignProgress,
                SegmentCount = Game.Campaign.Levels.Count,
                SegmentsOn = Game.Campaign.Level.Number
            });
        }
    } // class
} // namespace
