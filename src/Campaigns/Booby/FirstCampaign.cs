/*
 * Defines two Booby campaigns on a shared base that sets Count to 2. Each supplies a fixed id.
 * Before deferring to the base Build, each sets the resource path "Booby/Campaigns/<id>" and its
 * rule flags. Both turn on move validation and highlight the matching region; only the first
 * campaign also limits swaps to the match area.
 */
using System.Collections.Generic;
using BRIREVAN.Events;
using BRIREVAN.Levels;

namespace BRIREVAN.Campaigns.Booby
{
    public abstract class BaseCampaign : Campaign
    {
         public BaseCampaign() : base() {
            // The Campaign constructor has already run Build by the time this line runs, because
            // base constructors run first, so Count is still unset during that first Build.
            Count = 2;
         }
    }

    public class FirstCampaign : BaseCampaign
    {
        public FirstCampaign() : base() {
        }

        protected override string GetId() 
        {
			return "C2";
        }

        protected override ICampaign Build() 
        {
            Log.Debug($"BoobyFirstCampaign.Build()");

            // Id goes through the overridden GetId, so this gives "Booby/Campaigns/C2" even when
            // it is called from the base constructor.
            Path = string.Join("/", new List<string> { "Booby", "Campaigns", Id }.ToArray());
            // Rules start from None so that a rebuild through Reset does not keep flags from
            // earlier.
            Rules = GameRules.None;

            Rules |= GameRules.MoveValidation;
            Rules |= GameRules.SwapInMatchAreaOnly;
            Rules |= GameRules.HighlightMatchingRegion;

            return base.Build();
        }
    }

    public class TutorialCampaign : BaseCampaign
    {
        public TutorialCampaign() : base() {
        }

        protected override string GetId() 
        {
			return "C1";
        }

        protected override ICampaign Build() 
        {
            Log.Debug($"Booby.TutorialCampaign.Build()");

            Path = string.Join("/", new List<string> { "Booby", "Campaigns", Id }.ToArray());
            Rules = GameRules.None;

            Rules |= GameRules.MoveValidation;

			Rules |= GameRules.HighlightMatchingRegion;

            return base.Build();
        }
    }
}
