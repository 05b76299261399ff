/*
 * Unlocks an achievement when a magic square is formed on a turn whose board reached the Ready
 * state with no highlighted tiles. The board-state handler records the turn number of the latest
 * such Ready state, and the magic-square handler compares it with the current turn.
 */
using BRIREVAN.Events;

namespace BRIREVAN.Achievements.Zen
{
    public class ZenMindAchievement : AchievementHandler
    {
		/// <summary>
		/// An initial value of 1 means a magic square on turn 1 unlocks even before any Ready state
		/// has been seen.
		/// </summary>
		private int lastTurnNumberNoHighlights = 1;
		
        public ZenMindAchievement() {}
		
		public override void SubscribeEvents()
        {
            Log.Debug(string.Format("Zen.ZenMindAchievement.SubscribeEvents()"));

			base.SubscribeEvents();
            Events.AddListener<BoardStateEvent>(OnBoardState);
            Events.AddListener<BoardMagicSquareEvent>(OnBoardMagicSquare);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("Zen.ZenMindAchievement.UnsubscribeEvents()"));

			base.UnsubscribeEvents();
            Events.RemoveListener<BoardStateEvent>(OnBoardState);
            Events.RemoveListener<BoardMagicSquareEvent>(OnBoardMagicSquare);
        }

        protected virtual void OnBoardState(BoardStateEvent e)
        {
			BoardState state = e.State;
			switch (state)
			{
				case BoardState.Ready:
					// Ready states that have highlights leave the recorded turn unchanged, so they
					// do not cancel an earlier clean Ready in the same turn.
					if (e.Board.HighlightedTiles.Count == 0)
					{
						lastTurnNumberNoHighlights = e.Campaign.Level.Turn;
					}
					break;
				default:
					break;
			}
        }
		
        protected void OnBoardMagicSquare(BoardMagicSquareEvent e)
        {
            Log.Debug(string.Format("Zen.ZenMindAchievement.OnBoardMagicSquare({0})", e));

			if (Game.Campaign.Level.Turn - lastTurnNumberNoHighlights == 0)
			{
				Achievements.UnlockAchievement(description.id);
			}
		}
	}
}
