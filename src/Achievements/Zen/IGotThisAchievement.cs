/*
 * Awards an achievement for levelling up without using a hint during that level. Hint requests
 * that were handled raise a counter. The level-up handler unlocks when the counter is zero and
 * then clears it for the next level. Game-controller initialization clears it only at the very
 * start of a campaign.
 */
using BRIREVAN.Events;

using UnityEngine;
using UnityEngine.UI;

namespace BRIREVAN.Achievements.Zen
{
    public class IGotThisAchievement : LevelUpAchievement
    {
        /// <summary>
        /// Starts at 1, so a level-up before any reset cannot unlock. Reset, the level-up handler
        /// and initialization at level 1, turn 1 are the only places that set it to 0.
        /// </summary>
        private int hintsUsed = 1;
        
        public IGotThisAchievement() {}
        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("Zen.IGotThisAchievement.SubscribeEvents()"));

            base.SubscribeEvents();
            Events.AddListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
            Events.AddListener<BoardHintRequestEvent>(OnBoardHintRequest);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("Zen.IGotThisAchievement.UnsubscribeEvents()"));

            base.UnsubscribeEvents();
            Events.RemoveListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
            Events.RemoveListener<BoardHintRequestEvent>(OnBoardHintRequest);
        }

        protected virtual void OnBoardHintRequest(BoardHintRequestEvent e)
        {
            // Unhandled requests gave no hint, so they are not counted.
            if (e.Handled)
            {
                Log.Debug(string.Format("Zen.IGotThisAchievement.OnBoardHintRequest(e: {0})", e));
                hintsUsed++;
            }
        }

        override public void Reset()
        {
            Log.Debug(string.Format("Zen.HeapOfMeritAchievement.Reset()"));

            base.Reset();
            hintsUsed = 0;
        }

        protected void OnGameControllerInitialized(GameControllerInitializedEvent e)
        {
            if ((Game.Campaign.Level.Number == 1) && (Game.Campaign.Level.Turn == 1))
            {
                hintsUsed = 0;
            }
            Log.Debug(string.Format("Zen.IGotThisAchievement.OnGameControllerInitialized({0}) hintsUsed={1}", e, hintsUsed));
        }

        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug(string.Format("Zen.IGotThisAchievement.OnBoardLevelUp(e: {0})", e));

            // Checked before the reset below, so each level is judged only on hints used since the
            // previous level-up.
            if (hintsUsed == 0)
            {
                Achievements.UnlockAchievement(description.id);
            }
            hintsUsed = 0;
        }
    }
}
