/*
 * Sets up the main Zen campaign with the id "C1". Its level moves always use the Campaign kind,
 * and its build sets the path "Zen/Campaigns/C1" and turns on the move validation and
 * matching-region highlight rules before the base build runs.
 */
using System;
using System.Collections.Generic;

namespace BRIREVAN.Campaigns.Zen
{
    using BRIREVAN.Events;
    using BRIREVAN.Levels;

    /// <summary>
    /// Main campaign
    /// </summary>
    public class MainCampaign : BaseCampaign
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MainCampaign() : base()
        {
        }

        protected override string GetId()
        {
            return "C1";
        }

        #region Campaign

        /// <summary>
        /// Goto level index independent of kind
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="kind">Level kind (not used)</param>
        /// <returns></returns>
        public override int GotoLevelIndex(int index, LevelKind kind = LevelKind.Tutorial)
        {
            Log.Debug($"Zen.BaseCampaign.GotoLevel(index: {index}, kind: {kind})");
            // Whatever kind the caller passes, the base call receives LevelKind.Campaign.
            return base.GotoLevelIndex(index, LevelKind.Campaign);
        }

        protected override ICampaign Build()
        {
            Log.Debug($"Zen.MainCampaign.Build()");

            this.Path = string.Join("/", new List<string>() { "Zen", "Campaigns", this.Id }.ToArray());
            // The rules start from None and the two flags are then ORed in, so any earlier value
            // is discarded.
            this.Rules = GameRules.None;
            this.Rules |= GameRules.MoveValidation;
            this.Rules |= GameRules.HighlightMatchingRegion;

            return base.Build();
        }

        #endregion
    }
}
