/*
 * Highlights one player's score once it reaches the current level's design score, by switching the
 * text color and showing a badge, and restores the normal look otherwise. It reacts only to board
 * target score events that carry this player's id.
 */
using UnityEngine;
using TMPro;
using BRIREVAN.UI;
using BRIREVAN.Events;

namespace BRIREVAN.Players
{
    /// <summary>
    /// Display a player local target score
    /// </summary>
    public class PlayerTargetScore : EventHandler
    {
        #region properties

        public ScoreText score;
        public TMP_Text badge;
        public string playerId = "P1";
        public Color targetScoreColor = new Color(0f, 200f / 255f, 230f / 255f, 1f);// "#00C8E6FF";
        /// <summary>
        /// Overwritten on every enable with the text's current color, so the initializer here is
        /// only a starting value.
        /// </summary>
        private Color normalScoreColor = new Color(0x50 / 255f, 0x50 / 255f, 0x50 / 255f, 1f); // "#505050;

        #endregion

        #region Monobehavior impl

        protected override void OnEnable()
        {
            Log.Debug(string.Format("PlayerTargetScore.OnEnable() playerId={0}", playerId));
            base.OnEnable();
            normalScoreColor = score.Text.color;
        }

        #endregion

        #region EventHandler impl

        public override void SubscribeEvents()
        {
            Events.AddListener<BoardTargetScoreEvent>(OnBoardTargetScore);
        }

        public override void UnsubscribeEvents()
        {
            Events.RemoveListener<BoardTargetScoreEvent>(OnBoardTargetScore);
        }

        #endregion

        #region event listeners

        protected virtual void OnBoardTargetScore(BoardTargetScoreEvent e)
        {
            Log.Debug(string.Format("PlayerTargetScore.OnBoardTargetScore({0})", e));
            if (e.Player.Id == playerId)
            {
                // Both conditions are needed. With a DesignScore of 1000, a score of 1000
                // highlights and 999 does not. A DesignScore of 0 or less never highlights, even
                // when the score is 0.
                if (e.Score >= Game.Campaign.Level.DesignScore && Game.Campaign.Level.DesignScore > 0)
                {
                    score.Text.color = targetScoreColor;
                    badge.gameObject.SetActive(true);
                }
                else
                {
                    score.Text.color = normalScoreColor;
                    badge.gameObject.SetActive(false);
                }
            }
        }

        #endregion
    }
}
