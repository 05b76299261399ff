// Stand-in for Rewired's Player (Rewired plug-in, not served by any registry): actions by name whose values the host sets, from the keyboard or a named joystick; a change made during frame F (or between F and F+1) is seen from frame F+1, and a press's Down holds for that frame only.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private sealed class Action
        {
            public float value;
            public float previous;
            public int changedFrame = int.MinValue;
            public int downFrame = int.MinValue;
            public int negativeDownFrame = int.MinValue;
        }

        private static readonly Controller Keyboard = new Controller("Keyboard", ControllerType.Keyboard);

        private readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();
        private Controller lastActive;

        internal Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper(this);
        }

        public int id { get; }

        public ControllerHelper controllers { get; }

        // ---------------- host hook ----------------

        /// <summary>
        /// Host hook: sets the action's value (-1..1; above 0 is its button, below 0 its negative
        /// button) from the next frame on, made with the keyboard, or with the joystick of that name.
        /// </summary>
        public void SetAxis(string actionName, float value, string joystickName = null)
        {
            Action action;
            if (!actions.TryGetValue(actionName, out action))
            {
                action = new Action();
                actions[actionName] = action;
            }
            if (action.changedFrame != Time.frameCount)
            {
                action.previous = action.value;
            }
            if (value > 0f && action.value <= 0f)
            {
                action.downFrame = Time.frameCount;
            }
            if (value < 0f && action.value >= 0f)
            {
                action.negativeDownFrame = Time.frameCount;
            }
            action.value = value;
            action.changedFrame = Time.frameCount;
            lastActive = joystickName == null ? Keyboard : new Controller(joystickName, ControllerType.Joystick);
        }

        // ---------------- queries ----------------

        public float GetAxis(string actionName)
        {
            Action action;
            return actions.TryGetValue(actionName, out action) ? Value(action) : 0f;
        }

        public bool GetButtonDown(string actionName)
        {
            Action action;
            return actions.TryGetValue(actionName, out action) && PositiveDown(action);
        }

        public bool GetNegativeButtonDown(string actionName)
        {
            Action action;
            return actions.TryGetValue(actionName, out action) && NegativeDown(action);
        }

        public bool GetAnyButtonDown()
        {
            foreach (var action in actions.Values)
            {
                if (PositiveDown(action)) return true;
            }
            return false;
        }

        public bool GetAnyNegativeButtonDown()
        {
            foreach (var action in actions.Values)
            {
                if (NegativeDown(action)) return true;
            }
            return false;
        }

        private static float Value(Action action)
        {
            return Time.frameCount > action.changedFrame ? action.value : action.previous;
        }

        /// <summary>Pressed since the previous frame (even if released again since).</summary>
        private static bool PositiveDown(Action action)
        {
            return Time.frameCount == action.downFrame + 1;
        }

        private static bool NegativeDown(Action action)
        {
            return Time.frameCount == action.negativeDownFrame + 1;
        }

        public sealed class ControllerHelper
        {
            private readonly Player player;

            internal ControllerHelper(Player player)
            {
                this.player = player;
            }

            /// <summary>The controller of the latest input, or null before any.</summary>
            public Controller GetLastActiveController()
            {
                return player.lastActive;
            }
        }
    }
}
