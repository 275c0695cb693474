// Stand-in for Rewired's ReInput (players, controller connection events) and the static state of the Rewired
// stand-in, cleared when the engine stand-in boots.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        private static readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();
        private static InputMapper _defaultMapper;

        static ReInput()
        {
            StandIn.Engine.Resetting += Reset;
            StandIn.Engine.Updating += () => _defaultMapper?.Poll();
        }

        public static PlayerHelper players { get; } = new PlayerHelper();

        /// <summary>Raised when a pad is plugged in; never here, as this machine has no pads.</summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        internal static InputMapper DefaultMapper => _defaultMapper ??= new InputMapper();

        private static void Reset()
        {
            _players.Clear();
            _defaultMapper = null;
            ControllerConnectedEvent = null;
        }

        public sealed class PlayerHelper
        {
            internal PlayerHelper()
            {
            }

            public Player GetPlayer(int playerId)
            {
                if (!_players.TryGetValue(playerId, out Player player))
                {
                    player = new Player(playerId);
                    _players[playerId] = player;
                }
                return player;
            }
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
    }
}
