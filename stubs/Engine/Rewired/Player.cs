// Stand-in for Rewired's Player (actions read from the host's named buttons and from keyboard keys bound in the
// player's keyboard map, which is saved in PlayerPrefs) and its ControllerHelper / MapHelper.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        /// <summary>The game's actions: id, name and default keyboard key (ids 0 and 11 are the ones the game names).</summary>
        internal static readonly (int Id, string Name, KeyCode Key)[] Actions =
        {
            (0, "Attack_EnemyA", KeyCode.Space),
            (1, "Confirm", KeyCode.Return),
            (2, "Cancel", KeyCode.Escape),
            (3, "Pause", KeyCode.P),
            (4, "MenuUp", KeyCode.UpArrow),
            (5, "MenuDown", KeyCode.DownArrow),
            (6, "MenuLeft", KeyCode.LeftArrow),
            (7, "MenuRight", KeyCode.RightArrow),
            (11, "Attack_Double", KeyCode.X)
        };

        private readonly string _prefsKey;
        private ControllerType _lastActive = ControllerType.Keyboard;
        private readonly Keyboard _keyboard = new Keyboard();
        private readonly Mouse _mouse = new Mouse();

        internal Player(int id)
        {
            _prefsKey = "Rewired.Player" + id + ".KeyboardMap";
            controllers = new ControllerHelper(this);
            LoadKeyboardMap();
        }

        public ControllerHelper controllers { get; }

        internal ControllerMap KeyboardMap { get; } = new ControllerMap();

        internal static int ActionId(string actionName)
        {
            int index = Array.FindIndex(Actions, a => a.Name == actionName);
            return index < 0 ? -1 : Actions[index].Id;
        }

        public bool GetButton(string actionName)
        {
            return Input.GetButton(actionName) || BoundKeys(actionName).Any(Input.GetKey);
        }

        public bool GetButtonDown(string actionName)
        {
            return Input.GetButtonDown(actionName) || BoundKeys(actionName).Any(Input.GetKeyDown);
        }

        public bool GetButtonUp(string actionName)
        {
            return Input.GetButtonUp(actionName) || BoundKeys(actionName).Any(Input.GetKeyUp);
        }

        public float GetAxis(string actionName)
        {
            // A held bound key gives 1 here and never -1, because this stub has no way to bind a
            // key to an action's negative side as Rewired can. Otherwise the value comes from the
            // host's named axis.
            return GetButton(actionName) ? 1f : Input.GetAxis(actionName);
        }

        public bool GetAnyButtonDown()
        {
            return Actions.Any(a => GetButtonDown(a.Name));
        }

        private IEnumerable<KeyCode> BoundKeys(string actionName)
        {
            int actionId = ActionId(actionName);
            return KeyboardMap.AllMaps.Where(m => m.actionId == actionId).Select(m => m.keyCode);
        }

        /// <summary>Keyboard when a key or action went down last, Mouse when a mouse button or touch did.</summary>
        private Controller LastActiveController()
        {
            bool mouseDown = Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2)
                || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began);
            if (GetAnyButtonDown() || (Input.anyKeyDown && !mouseDown))
            {
                _lastActive = ControllerType.Keyboard;
            }
            else if (mouseDown)
            {
                _lastActive = ControllerType.Mouse;
            }
            return _lastActive == ControllerType.Mouse ? _mouse : _keyboard;
        }

        /// <summary>The saved keyboard map (PlayerPrefs), or the defaults when none was saved.</summary>
        internal void LoadKeyboardMap()
        {
            RestoreDefaultKeyboardMap();
            string saved = PlayerPrefs.GetString(_prefsKey, "");
            foreach (string entry in saved.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split('=');
                KeyboardMap.Bind(int.Parse(parts[0]), (KeyCode)Enum.Parse(typeof(KeyCode), parts[1]));
            }
        }

        internal void RestoreDefaultKeyboardMap()
        {
            KeyboardMap.Clear();
            foreach (var action in Actions)
            {
                KeyboardMap.Bind(action.Id, action.Key);
            }
        }

        internal void SaveKeyboardMap()
        {
            PlayerPrefs.SetString(_prefsKey, string.Join(";", KeyboardMap.AllMaps.Select(m => m.actionId + "=" + m.keyCode)));
            PlayerPrefs.Save();
        }

        public sealed class ControllerHelper
        {
            private readonly Player _player;
            private static readonly IList<Joystick> NoJoysticks = new List<Joystick>().AsReadOnly();

            internal ControllerHelper(Player player)
            {
                _player = player;
                maps = new MapHelper(player);
            }

            /// <summary>No pad is connected on this machine.</summary>
            public IList<Joystick> Joysticks => NoJoysticks;

            public MapHelper maps { get; }

            public Controller GetLastActiveController() => _player.LastActiveController();

            public sealed class MapHelper
            {
                private readonly Player _player;

                internal MapHelper(Player player)
                {
                    _player = player;
                }

                /// <summary>The keyboard map's binding of the action; null for other controller types (none has a map here).</summary>
                public ActionElementMap GetFirstButtonMapWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps)
                {
                    // skipDisabledMaps is ignored in this stub, which has no disabled maps. In
                    // Rewired, true skips bindings that sit in disabled maps.
                    return controllerType == ControllerType.Keyboard ? _player.KeyboardMap.FirstWithAction(actionId) : null;
                }
            }
        }
    }
}
