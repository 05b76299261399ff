/*
 * Counts matches that happen within one turn and unlocks once that count reaches cascades.
 * lastTurnNumber and cascadeCount persist between events. The first match event of a new turn only
 * records the turn and zeroes the count, and later events in that turn add their match counts.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Zen
{
    public class CascadeAchievement : AchievementHandler
    {
        public int cascades = 4;

        private int lastTurnNumber;
        private int cascadeCount;

        #region Events
        public override void SubscribeEvents()
        {
            Log.Debug($"Zen.CascadeAchievement.SubscribeEvents()");

            base.SubscribeEvents();
            Events.AddListener<BoardMatchEvent>(OnBoardMatch);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug($"Zen.CascadeAchievement.UnsubscribeEvents()");

            base.UnsubscribeEvents();
            Events.RemoveListener<BoardMatchEvent>(OnBoardMatch);
        }

        private void OnBoardMatch(BoardMatchEvent e)
        {
            Log.Debug($"Zen.CascadeAchievement.OnBoardMatch({e})");

            var currentTurnNumber = e.Campaign.Level.Turn;

            Log.Debug($"Zen.CascadeAchievement.OnBoardMatch({e} currentTurnNumber={currentTurnNumber}");

            // The first event of a turn is not counted. With cascades at 4, events of 1, 2 and 2
            // matches in one turn give counts 0, 2 and 4, so the unlock happens on the third
            // event.
            if (currentTurnNumber == lastTurnNumber)
            {
                cascadeCount += e.Matches.Count;

                Log.Debug($"Zen.CascadeAchievement.OnBoardMatch({e} currentTurnNumber={currentTurnNumber}, cascadeCount={cascadeCount}");

                if (cascadeCount >= cascades)
                {
                    Achievements.UnlockAchievement(description.id);
                }
            }
            else
            {
                lastTurnNumber = currentTurnNumber;
                cascadeCount = 0;
            }
        }

        #endregion
    }
}
