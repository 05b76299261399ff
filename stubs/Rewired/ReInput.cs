// Stand-in for Rewired's ReInput (Rewired plug-in, not served by any registry): always ready; its players' buttons and axes are set by the host (Player.SetAxis), from the keyboard or a named joystick; ControllerConnectedEvent is never raised.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public static class ReInput
    {
        public static bool isReady => true;

        public static PlayerHelper players { get; } = new PlayerHelper();

        public static ConfigHelper configuration { get; } = new ConfigHelper();

        public static MappingHelper mapping { get; } = new MappingHelper();

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            /// <summary>
            /// Any id gets a player, made on its first request and reused after that; in Rewired
            /// only the players defined in its Input Manager exist.
            /// </summary>
            public Player GetPlayer(int playerId)
            {
                Player player;
                if (!byId.TryGetValue(playerId, out player))
                {
                    player = new Player(playerId);
                    byId[playerId] = player;
                }
                return player;
            }
        }

        public sealed class ConfigHelper
        {
            /// <summary>
            /// Nothing reads this setting here; in Rewired it chooses whether joysticks on Windows
            /// use XInput.
            /// </summary>
            public bool useXInput { get; set; } = true;
        }

        public sealed class MappingHelper
        {
            private readonly Dictionary<(int, int), InputBehavior> behaviors = new Dictionary<(int, int), InputBehavior>();

            public InputBehavior GetInputBehavior(int playerId, int behaviorId)
            {
                InputBehavior behavior;
                if (!behaviors.TryGetValue((playerId, behaviorId), out behavior))
                {
                    behavior = new InputBehavior();
                    behaviors[(playerId, behaviorId)] = behavior;
                }
                return behavior;
            }
        }
    }

    /// <summary>How a player's input is scaled and filtered.</summary>
    public class InputBehavior
    {
        public float mouseXYAxisSensitivity { get; set; } = 1f;
    }

    public class Controller
    {
        internal Controller(string name, ControllerType type)
        {
            this.name = name;
            this.type = type;
        }

        public string name { get; }

        public ControllerType type { get; }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; }

        public int controllerId { get; }

        public ControllerType controllerType { get; }
    }
}
