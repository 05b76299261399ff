using Rewired;
using BRIREVAN.Events;

namespace BRIREVAN.Controllers
{
    /// <summary>
    /// Turns the Rewired actions of player 0 into InputActionEvents for the screens and panels:
    /// "Horizontal2" right and left are East and West; "Action3", "Action4" and "Action5" are
    /// Action3, Action4 and Action5. One event per press.
    /// </summary>
    public class InputActionController : BehaviourBase
    {
        /// <summary>
        /// Player 0, looked up on the first frame Rewired is ready.
        /// </summary>
        private Rewired.Player input;

        private void Update()
        {
            if (!ReInput.isReady)
            {
                return;
            }

            if (input == null)
            {
                input = ReInput.players.GetPlayer(0);
            }

            if (input.GetButtonDown("Horizontal2"))
            {
                Raise(InputAction.East);
            }
            if (input.GetNegativeButtonDown("Horizontal2"))
            {
                Raise(InputAction.West);
            }
            if (input.GetButtonDown("Action3"))
            {
                Raise(InputAction.Action3);
            }
            if (input.GetButtonDown("Action4"))
            {
                Raise(InputAction.Action4);
            }
            if (input.GetButtonDown("Action5"))
            {
                Raise(InputAction.Action5);
            }
        }

        private void Raise(InputAction inputAction)
        {
            Log.Debug(string.Format("InputActionController.Raise(inputAction: {0})", inputAction));
            Events.Raise(new InputActionEvent() { Sender = this, InputAction = inputAction });
        }
    }
}
