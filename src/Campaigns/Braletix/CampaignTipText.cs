/*
 * Shows a campaign tip in a UI text element. On enable it loads the quip tips, shows a localized
 * default, and then replaces that default with a random tip if any tips exist. While the pointer
 * is over an element whose name has localized text, that text replaces the tip. On exit the text
 * is blanked, and the stored tip fades back in after a 2 second delay. Every tween and delayed
 * call is tagged with this game object as its id, so a later hover can kill a pending restore.
 */
namespace BRIREVAN.Campaigns.Braletix {
    using DG.Tweening;
    using BRIREVAN.Events;
    using BRIREVAN.Events.UI;
    using BRIREVAN.Extensions;
    using BRIREVAN.Localization;
    using BRIREVAN.Tips;
    using BRIREVAN.UI;
    using System.Collections.Generic;
    using UnityEngine;

    public class CampaignTipText : BaseText {
        /// <summary>
        /// The text restored after a hover ends; it is set in OnEnable and read by the delayed call
        /// in OnPointerExit.
        /// </summary>
        private string tip = string.Empty;

        public CampaignTipText() {
        }

        public List<Tip> Tips { get; set; }

        protected override void OnEnable() {
            Log.Debug($"Braletix.CampaignTipText.OnEnable()");
            base.OnEnable();
            int index = -1; // random tip
            this.Tips = TipIO.Load(TipKind.Quip, null);
            this.tip = LocalizedTextIO.Text(LocalizationKey.TipDefault, "Braletix is waiting...").Text;
            Text.text = this.tip;

            int c = this.Tips.Count;
            if (c > 0) {
                if (index < 0) {
                    // Range with int arguments excludes the maximum, so with 5 tips the index is 0
                    // to 4.
                    index = UnityEngine.Random.Range(0, c);
                }
                if (index < this.Tips.Count) {
                    this.tip = this.Tips[index].Text;
                    Text.text = this.tip;
                }
                else {
                    Log.Error($"Braletix.CampaignTipText.OnEnable() attempted to index out of range of tips");
                }
            }
        }

        public override void SubscribeEvents() {
            Log.Debug($"Braletix.CampaignTipText..SubscribeEvents() this={this}");
            this.Events.AddListener<PointerEnterEvent>(OnPointerEnter);
            this.Events.AddListener<PointerExitEvent>(OnPointerExit);
        }

        public override void UnsubscribeEvents() {
            Log.Debug($"Braletix.CampaignTipText..UnsubscribeEvents() this={this}");
            this.Events.RemoveListener<PointerEnterEvent>(OnPointerEnter);
            this.Events.RemoveListener<PointerExitEvent>(OnPointerExit);
        }

        protected virtual void OnPointerEnter(PointerEnterEvent e) {
            Log.Debug($"Braletix.CampaignTipText.OnPointerEnter({e})");
            if (e.Sender != null) {
                // The sender's GameObject name is the localization key; an element with no text
                // for its name leaves the current tip in place.
                LocalizedText lt = LocalizedTextIO.Text(e.Sender.name, string.Empty, false);
                if (lt != null) {
                    string text = lt.Text;
                    if (!string.IsNullOrEmpty(text)) {
                        // Killing by this id also stops a pending delayed call from OnPointerExit,
                        // which would otherwise overwrite this hover text with the tip two seconds
                        // later.
                        DOTween.Kill(this.gameObject); // kill any fade out of prev. text
                        Text.DOFade(1f, 0f);
                        Text.text = text;
                    }
                }
            }
        }

        protected virtual void OnPointerExit(PointerExitEvent e) {
            Log.Debug($"Braletix.CampaignTipText.OnPointerExit({e})");
            Text.text = string.Empty; // immediately hide previous tip
            Text.DOFade(0f, 0f).SetId(this.gameObject); // quickly fade out
            // then fade in campaign tip after a delay
            DOVirtual.DelayedCall(2f, () => {
                Text.text = this.tip;
                Text.DOFade(1f, 2f).SetId(this.gameObject); // over 2 seconds
            }, true).SetId(this.gameObject); // kill delayed call
        }
    } // class
} // namespace
