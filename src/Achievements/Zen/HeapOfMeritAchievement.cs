/*
 * Unlocks when the player's score grows by at least pointsToAdd within a single level.
 * pointsAtStartOfLevel holds the baseline for that growth. It is seeded on game controller
 * initialization only while unset, moved to the current score after every level-up, and zeroed by
 * Reset.
 */
using BRIREVAN.Achievements.Braletix;
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Zen
{
    public class HeapOfMeritAchievement : LevelUpAchievement
    {
        public int pointsToAdd = 10000;

        private int pointsAtStartOfLevel;

        #region Public Functions
        public override void SubscribeEvents()
        {
            Log.Debug($"Zen.HeapOfMeritAchievement.SubscribeEvents()");

            // The base adds the level-up listener, and this adds the initialization listener that
            // seeds the baseline.
            base.SubscribeEvents();
            Events.AddListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"Zen.HeapOfMeritAchievement.UnsubscribeEvents()");

            base.UnsubscribeEvents();
            Events.RemoveListener<GameControllerInitializedEvent>(OnGameControllerInitialized);
        }

        public override void Reset()
        {
            Log.Debug($"Zen.HeapOfMeritAchievement.Reset()");

            base.Reset();
            pointsAtStartOfLevel = 0;
        }
        #endregion

        #region Event Handlers
        protected void OnGameControllerInitialized(GameControllerInitializedEvent e)
        {
            // A baseline of 0 or below counts as unset, so a baseline that a level-up already
            // moved forward is kept rather than overwritten.
            if (pointsAtStartOfLevel <= 0)
            {
                // To account for players restarting levels or coming into the campaign after playing a level.
                pointsAtStartOfLevel = Game.Campaign.Player.Score;
            }

            Log.Debug($"Zen.HeapOfMeritAchievement.OnGameControllerInitialized({e}) pointsAtStartOfLevel={pointsAtStartOfLevel}, pointsToAdd={pointsToAdd}");

        }

        protected override void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            var player = e.Campaign.Player;
            // A baseline of 25000 and a score of 36000 give 11000 added, which meets the default
            // of 10000.
            var pointsAdded = player.Score - pointsAtStartOfLevel;

            Log.Debug($"Zen.HeapOfMeritAchievement.OnBoardLevelUp(e: {e}) player.Score={player.Score}, pointsAdded={pointsAdded}, pointsToAdd={pointsToAdd}, pointsAtStartOfLevel={pointsAtStartOfLevel}");

            if (pointsAdded >= pointsToAdd)
            {
                Achievements.UnlockAchievement(description.id);
            }

            // Runs after the test whether or not it unlocked, so the next level measures only its
            // own gain from the current campaign player's score.
            pointsAtStartOfLevel = Game.Campaign.Player.Score;
        }
        #endregion
    }
}
