/*
 * Fills a text element with a tip when it is enabled. The localized default tip is shown unless
 * CampaignPoetry exists and at least two poems are enabled, in which case the commentary of one
 * enabled poem, picked at random, is shown followed by its number.
 */
using System;
using System.Collections.Generic;

namespace BRIREVAN.Campaigns.Zen
{
    using BRIREVAN.Localization;
    using BRIREVAN.UI;

    /// <summary>
    /// Campaign tip text
    /// </summary>
    /// <remarks>
    /// Only used in Puz build
    /// </remarks>
    public class CampaignTipText: BaseText
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CampaignTipText(): base() { }

        protected override void OnEnable()
        {
            Log.Debug($"CampaignTipText.Start() ID={GetInstanceID()}");

            base.OnEnable();

            CampaignPoetry poetry = CampaignPoetry.Instance;
            string tipText = LocalizedTextIO.Text(LocalizationKey.TipDefault, "The path of stones starts here").Text;
            // The default is set first, so it stays on screen in every case where no poem is
            // picked.
            this.Text.text = tipText;

            if (poetry != null && poetry.Poems.Count > 1)
            {
                List<Poem> enabled = poetry.EnabledPoems;
                int count = enabled.Count;

                if (count > 1)
                {
                    // Range(int, int) excludes count, so i runs from 0 to count - 1. For example,
                    // with enabled poems 2 and 5 and i = 1, the text becomes the commentary of
                    // poem 5 followed by " [#5]".
                    int i = UnityEngine.Random.Range(0, count);
                    if (i >= enabled.Count)
                    {
                        i = enabled.Count - 1;
                    }
                    tipText = enabled[i].commentary;
                    int number = enabled[i].number;
                    this.Text.text = $"{tipText} [#{number}]";
                }
            }

        }
    }
}
