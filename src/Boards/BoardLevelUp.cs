/*
 * On a level-up or game-over event, and only in Normal application mode, waits and then moves the
 * board with a DOTween local move to its portrait or landscape position over two seconds.
 * Orientation is decided from the screen size when the move starts.
 */
using UnityEngine;
using System.Collections;
using BRIREVAN.Events;
using System.Collections.Generic;
using DG.Tweening;
using BRIREVAN.Extensions;

namespace BRIREVAN.Boards
{
    /// <summary>
    /// Animates the board for the current level with a level up or game over animation
    /// </summary>
    public class BoardLevelUp : EventHandler
    {
        public Vector3 landscapeBoardPosition, portraitBoardPosition;
        /// <summary>
        /// Seconds passed to the WaitAtMost extension before the board moves.
        /// </summary>
        public float levelUpDelay = 3.0f;

        public bool IsVertical
        {
            get
            {
                return GetIsVertical();
            }
        }

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("BoardLevelUp.SubscribeEvents() this={0}", this));

            Events.AddListener<BoardLevelUpEvent>(OnBoardLevelUp);
            Events.AddListener<BoardGameOverEvent>(OnBoardGameOver);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("BoardLevelUp.UnsubscribeEvents() this={0}", this));

            Events.RemoveListener<BoardLevelUpEvent>(OnBoardLevelUp);
            Events.RemoveListener<BoardGameOverEvent>(OnBoardGameOver);
        }

        protected virtual void OnBoardLevelUp(BoardLevelUpEvent e)
        {
            Log.Debug(string.Format("BoardLevelUp.OnBoardLevelUp(e: {0})", e));
            // Outside Normal mode the event is ignored.
            if (!ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this))
            {
                return;
            }

            StartCoroutine(AnimateLevelUpScreen());
        }

        protected virtual void OnBoardGameOver(BoardGameOverEvent e)
        {
            Log.Debug(string.Format("BoardLevelUp.OnBoardGameOver(e: {0})", e));
            if (!ApplicationManager<GameManager>.ValidateMode(ApplicationMode.Normal, this))
            {
                return;
            }

            StartCoroutine(AnimateLevelUpScreen());
        }

        protected virtual IEnumerator AnimateLevelUpScreen()
        {
            yield return StartCoroutine(levelUpDelay.WaitAtMost());

            Vector3 boardPosition;

            if (this.IsVertical)
            {
                boardPosition = this.portraitBoardPosition;
            }
            else
            {
                boardPosition = this.landscapeBoardPosition;
            }
            // The coroutine waits for the two-second tween to finish before ending.
            yield return transform.DOLocalMove(boardPosition, 2.0f).WaitForCompletion();
        }

        private bool GetIsVertical()
        {
            // Portrait only when the width is less than the height, so a square screen counts as
            // landscape.
            return Screen.width < Screen.height;
        }
    }
}
