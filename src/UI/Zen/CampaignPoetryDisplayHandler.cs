/*
 * Shows the text of the current poem in a MessageText and keeps it up to date by listening for
 * CampaignPoetrySetCurrentEvent. A click opens the Poem screen with the number of the current poem
 * as a parameter.
 */
using BRIREVAN.Campaigns.Zen;
using BRIREVAN.Events;
using BRIREVAN.Events.UI;

namespace BRIREVAN.UI.Zen {

    /// <summary>
    /// Campaign poetry display handler
    /// Launches the poetry menu
    /// </summary>
    public class CampaignPoetryDisplayHandler: EventHandler {

        /// <summary>
        /// <see cref="BRIREVAN.UI.MessageText"/>
        /// </summary>
        public MessageText messageText;

        protected override void OnEnable() {
            Log.Debug($"CampaignPoetryDisplayHandler.OnEnable()");

            if (this.messageText != null) {
                // The message is cleared first, so it stays empty when no CampaignPoetry object
                // exists.
                this.messageText.Message = string.Empty;

                //  CampaignPoetry
                if (CampaignPoetry.Instance != null) {
                    // Reading Current may select, enable and save the first poem when none is
                    // current yet.
                    this.messageText.OnUpdate(CampaignPoetry.Instance.Current.FormattedText);
                }
            } else {
                Log.Error($"CampaignPoetryDisplayHandler.OnEnable() this={this} messageText not assigned in IDE");
            }

            base.OnEnable();
        }

        /// <summary>
        /// On click
        /// </summary>
        public virtual void OnClick() {
            Log.Debug($"CampaignPoetryDisplayHandler.OnClick()");

            // The Poem screen receives the number as a string under "poemNumber". Unlike the poem
            // buttons, this sends no "buttonIndex".
            var parameters = new System.Collections.Generic.Dictionary<string, string>() {
                { "poemNumber", $"{CampaignPoetry.Instance.Current.number}" },
            };
            this.Events.Raise(new MenuOpenEvent() { ScreenId = ScreenId.Poem, Parameters = parameters });

        }

        public override void SubscribeEvents() {
            Log.Debug($"CampaignPoetryDisplayHandler.SubscribeEvents() this={this}");

            this.Events.AddListener<CampaignPoetrySetCurrentEvent>(OnCampaignPoetrySetCurrent);
        }

        public override void UnsubscribeEvents() {
            Log.Debug($"CampaignPoetryDisplayHandler.UnsubscribeEvents() this={this}");

            this.Events.RemoveListener<CampaignPoetrySetCurrentEvent>(OnCampaignPoetrySetCurrent);
        }

        /// <summary>
        /// On campaign poetry set current event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCampaignPoetrySetCurrent(CampaignPoetrySetCurrentEvent e) {
            Log.Debug($"CampaignPoetryDisplayHandler.OnCampaignPoetrySetCurrent({e}) this={this}");

            // Every change of the current poem, including a repeated set of the same poem, redraws
            // the text from the poem carried by the event.
            this.messageText.OnUpdate(e.Poem.FormattedText);
        }
    }
}
