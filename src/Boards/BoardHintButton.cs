/*
 * Pulses the hint button's image while an auto tip is waiting, and sends a hint request for the
 * current board when the button is clicked. An unhandled AnimateTipButtonCommandEvent starts the
 * pulse loop and is re-raised handled so it does not start again. The loop runs until a move ends
 * or an unhandled hint request sets stopAnimation, and then it hides the image.
 */
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Tips;
using System.Collections;
using UnityEngine.UI;

namespace BRIREVAN.Boards
{
    public class BoardHintButton : EventHandler
    {
        public Image buttonImage;
        /// <summary>
        /// Set by OnMoveEnd and OnBoardHintRequest, and read by the AnimateButton loop.
        /// </summary>
        private bool stopAnimation;

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("BoardHintButton.SubscribeEvents()"));

            Events.AddListener<AnimateTipButtonCommandEvent>(OnAnimateTipButtonCommand);
            Events.AddListener<BoardHintRequestEvent>(OnBoardHintRequest);
            Events.AddListener<MoveEndEvent>(OnMoveEnd);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("BoardHintButton.UnsubscribeEvents()"));

            Events.RemoveListener<AnimateTipButtonCommandEvent>(OnAnimateTipButtonCommand);
            Events.RemoveListener<BoardHintRequestEvent>(OnBoardHintRequest);
            Events.RemoveListener<MoveEndEvent>(OnMoveEnd);
        }

        /// <summary>
        /// The button's click: asks for a hint on the board being played.
        /// </summary>
        public void OnHint()
        {
            // Game.Controller is cast to Board; the request carries the board's animation settings
            // for AnimateShowHint.
            var board = (Board)Game.Controller;
            Events.Raise(new BoardHintRequestEvent() { Handled = false, Board = board, Animations = board.animations });
        }

        protected virtual void OnMoveEnd(MoveEndEvent e)
        {
            Log.Debug(string.Format("BoardHintButton.OnMoveEnd()"));

            this.stopAnimation = true;
        }

        protected virtual void OnBoardHintRequest(BoardHintRequestEvent e)
        {
            if (!e.Handled)
            {
                Log.Debug(string.Format("BoardHintButton.OnBoardHintRequest(e: {0})", e));

                this.stopAnimation = true;
            }
        }

        private void OnAnimateTipButtonCommand(AnimateTipButtonCommandEvent e)
        {
            Log.Debug(string.Format("BoardHintButton.OnAnimateTipButtonCommand({0}", e));

            if (!e.Handled)
            {
                StartCoroutine(AnimateButton());

                // Re-raised with Handled set so this handler does not start a second loop from the
                // same command.
                Events.Raise(new AnimateTipButtonCommandEvent() { Handled = true });
            }
        }

        protected virtual IEnumerator AnimateButton()
        {
            Log.Debug(string.Format("BoardHintButton.AnimateButton()"));

            // Cleared at the start so a stop requested earlier does not end this new loop at once.
            stopAnimation = false;

            // The button pulses between 0.8 and full scale, 0.75 seconds each way.
            Vector3 fromScale = new Vector3(0.8f, 0.8f, 0.8f);
            Vector3 toScale = Vector3.one;
            float duration = 0.75f;

            if (this.buttonImage == null)
            {
                Log.Error(string.Format("BoardHintButton.AnimateButton() button image not assigned. Exiting animation."));
                yield break;
            }

            buttonImage.gameObject.SetActive(true);

            // The flag is checked only after a full grow-and-shrink cycle, so the image can stay
            // visible for up to 1.5 seconds after a stop.
            while (!stopAnimation)
            {
                yield return StartCoroutine(AutoMotion.Auto.ScaleTo(buttonImage.transform, toScale, duration));
                yield return StartCoroutine(AutoMotion.Auto.ScaleTo(buttonImage.transform, fromScale, duration));
            }

            buttonImage.gameObject.SetActive(false);
        }
    }
}
