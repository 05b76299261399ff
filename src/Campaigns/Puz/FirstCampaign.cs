/*
 * Sets up the Puz build's first campaign: it opens the "Puz1" scene, has the id "C1", and before
 * the base build runs it sets the resource path "Puz/Campaigns/C1" with no game rules.
 */
using System.Collections.Generic;

namespace BRIREVAN.Campaigns.Puz
{
    using BRIREVAN.Events;

    /// <summary>
    /// First campaign
    /// </summary>
    public class FirstCampaign: BaseCampaign
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FirstCampaign() : base()
        {
            this.Scene = "Puz1";
        }

        protected override string GetId()
        {
            return "C1";
        }

        #region Campaign

        protected override ICampaign Build()
        {
            Log.Debug("Puz.FirstCampaign.Build()");

            this.Path = string.Join("/", new List<string>() { "Puz", "Campaigns", this.Id }.ToArray());
            this.Rules = GameRules.None;

            return base.Build();
        }

        #endregion
    }
}
