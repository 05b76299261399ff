using System;
using UnityEngine.UI;

namespace BRIREVAN.UI.Zen
{
    using BRIREVAN.Campaigns.Zen;
    using BRIREVAN.Events;
    using BRIREVAN.Events.UI;

    /// <summary>
    /// Campaign poetry button
    /// </summary>
    public class CampaignPoetryButton : SelectableController
    {
        /// <summary>
        /// Index
        /// </summary>
        /// <remarks>
        /// 1 based
        /// CampaignPoetry poetry = CampaignPoetry.Instance
        /// Poem poem = poetry.Poems[index - 1]
        /// </remarks>
        public int index;

        /// <summary>
        /// Button image
        /// </summary>
        public Image image;

        /// <summary>
        /// Number
        /// </summary>
        public Text text;

        /// <summary>
        /// Poem
        /// </summary>
        Poem poem;

        /// <summary>
        /// Awake
        /// </summary>
        protected override void Awake()
        {
            Log.Debug($"CampaignPoetryButton.Awake()");
            base.Awake();

            // The index is 1-based, so index 3 shows Poems[2]. A value below 1 disables the
            // button.
            if (this.index < 1)
            {
                Log.Error($"CampaignPoetryButton.OnEnable() index is not set");
                this.enabled = false;
            }

            if (this.image == null)
            {
                Log.Error($"CampaignPoetryButton.OnEnable() button image is not set");
            }

            if (this.text == null)
            {
                Log.Error($"CampaignPoetryButton.OnEnable() text is not set");
            }
        }

        protected virtual void OnEnable()
        {
            Log.Debug($"CampaignPoetryButton.OnEnable()");

            if (CampaignPoetry.Instance != null)
            {
                int i = this.index - 1;
                // An index greater than Poems.Count throws here. Poems that are not yet earned are
                // still shown, but dimmed.
                this.poem = CampaignPoetry.Instance.Poems[i];
                if (this.poem != null)
                {
                    this.text.text = $"{this.poem.number}";
                    if (!this.poem.enabled)
                    {
                        // Poems not yet earned are drawn at 25% opacity.
                        this.image.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.25f);
                    }
                }
            }
        }

        /// <summary>
        /// On click
        /// </summary>
        public void OnClick()
        {
            Log.Debug($"CampaignPoetryButton.OnClick() index={this.index}");

            var parameters = new System.Collections.Generic.Dictionary<string, string>()
            {
                { "poemNumber", $"{this.poem.number}" },
                { "buttonIndex", $"{this.index}" },
            };
            this.Events.Raise(new MenuOpenEvent() { ScreenId = ScreenId.Poem, Parameters = parameters });
        }

        public override string ToString()
        {
            return $"{base.ToString()}, index {this.index}";
        }
    }
}
