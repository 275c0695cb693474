/*
 * Wraps Rewired's first player and Unity's legacy Input into static queries that menus and
 * gameplay poll each frame, and tracks which kind of device was used last so it can show or lock
 * the cursor. Most queries return false while InputEnabled is false, and ProcessInputAsKillBeatA
 * also needs AttackEnabled. The Rewired player is cached in _player by FirstInputCaching, or
 * lazily by the controller and mapping getters; the poll methods read _player directly, so one of
 * those must run before polling begins. CheckLastInputUsed keeps LastInputUsed,
 * _currentControllerType and _newKeyPressed across calls, and it sets GenericController through
 * DetermineConsoleType.
 */
using System.Linq;
using JetBrains.Annotations;
using Rewired;
using UnityEngine;

namespace core {
    public static class InputHandler {
        /// <summary>
        /// Set by CheckLastInputUsed and SetMouseAsDefaultControl; Confirm reads it so that
        /// Attack_EnemyA confirms menus only while the mouse is not the last input.
        /// </summary>
        public static LastController LastInputUsed;
        public static bool InputEnabled = true;
        public static bool AttackEnabled = true;
        /// <summary>
        /// Becomes true when DetermineConsoleType meets a joystick it does not recognise and
        /// reports it as X360 anyway.
        /// </summary>
        public static bool GenericController = false;
        private static int _tapCount;

        private static float _doubleTapTimer;
        /// <summary>
        /// Holds the Rewired controller type from the previous CheckLastInputUsed call; when the
        /// new controller has the same type, that method keeps LastInputUsed instead of
        /// reclassifying it.
        /// </summary>
        private static Rewired.ControllerType _currentControllerType = ControllerType.Mouse;
        /// <summary>
        /// A latch that CheckLastInputUsed sets on any press and clears only in its mouse paths, so
        /// a keyboard or pad classification persists across idle frames.
        /// </summary>
        private static bool _newKeyPressed;
        private static Rewired.Player _player; // The Rewired Player

        /// <summary>
        /// Groups devices into families rather than exact models: several Sony and Switch devices
        /// share one member each, and unknown joysticks are reported as X360.
        /// </summary>
        public enum LastController {
            Mouse,
            Keyboard,
            X360,
            XOne,
            Sony,
            Steam,
            Switch
        }

        public static void SetInputState(bool state) {
            InputEnabled = state;
        }

        /// <summary>
        /// Left and right mouse clicks count as keys here, alongside any Rewired button; because
        /// CheckLastInputUsed calls this method, that method cannot latch new presses while input
        /// is disabled.
        /// </summary>
        public static bool ProcessAnyKey() {
            if (InputEnabled == false) return false;
            return _player.GetAnyButtonDown() || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1);
        }
   
        
        /// <summary>
        /// Uses Unity's Input.anyKeyDown, which also covers mouse buttons, instead of checking the
        /// mouse buttons explicitly as ProcessAnyKey does.
        /// </summary>
        public static bool ProcessAnyKeyMainMenu() {
            return InputEnabled && (Input.anyKeyDown || _player.GetAnyButtonDown());
        }

        public static bool ProcessSynchReleased() {
            if (InputEnabled == false) return false;

            return _player.GetButtonUp("Confirm") || _player.GetButtonUp("Attack_EnemyA")  || _player.GetButtonUp("Cancel") ||
                   Input.GetMouseButtonUp(0);
        }

        public static bool ProcessInputAsUp() {
            if (!InputEnabled) return false;
            return _player.GetButtonDown("MenuUp");
        }
        
        public static bool ProcessInputAsUpConstant() {
            if (!InputEnabled) return false;
            return _player.GetButton("MenuUp");
        }

        /// <summary>
        /// Any nonzero axis value counts, including a slight analogue drift, so up and down have no
        /// dead zone, unlike the left and right axis checks.
        /// </summary>
        public static bool ProcessAxisAsUp() {
            if (!InputEnabled) return false;
            return _player.GetAxis("MenuUp") != 0;
        }

        public static bool ProcessInputAsDown() {
            if (!InputEnabled) return false;
            return _player.GetButtonDown("MenuDown");
        }
        
        public static bool ProcessInputAsDownConstant() {
            if (!InputEnabled) return false;
            return _player.GetButton("MenuDown");
        }

        public static bool ProcessAxisAsDown() {
            if (!InputEnabled) return false;
            return _player.GetAxis("MenuDown") != 0;
        }

        public static bool ProcessInputAsRight() {
            if (!InputEnabled) return false;
            return _player.GetButtonDown("MenuRight");
        }

        /// <summary>
        /// Counts as right only while both vertical axes stay under 0.02 in magnitude: a stick at
        /// MenuRight 0.7 with MenuDown 0.5 gives false here, while ProcessAxisAsDown returns true
        /// for the same input.
        /// </summary>
        public static bool ProcessAxisAsRight() {
            if (!InputEnabled) return false;
            return (_player.GetAxis("MenuRight") != 0 && Mathf.Abs(_player.GetAxis("MenuDown")) < 0.02f &&
                    Mathf.Abs(_player.GetAxis("MenuUp")) < 0.02f);
        }

        public static bool ProcessInputAsLeft() {
            if (!InputEnabled) return false;
            return _player.GetButtonDown("MenuLeft");
        }

        public static bool ProcessAxisAsLeft() {
            if (!InputEnabled) return false;
            return _player.GetAxis("MenuLeft") != 0 && Mathf.Abs(_player.GetAxis("MenuDown")) < 0.02f &&
                   Mathf.Abs(_player.GetAxis("MenuUp")) < 0.02f;
        }

        public static bool ProcessNavigationRelease() {
            if (!InputEnabled) return false;
            return _player.GetButtonUp("MenuUp") || _player.GetButtonUp("MenuDown") ||
                   _player.GetButtonUp("MenuRight") || _player.GetButtonUp("MenuLeft");
        }

        public static bool ProcessOptionsRelease() {
            if (!InputEnabled) return false;
            return _player.GetButtonUp("Confirm") || _player.GetButtonUp("Attack_EnemyA")  ||
                   _player.GetButtonUp("Cancel");
        }

        /// <summary>
        /// The only query gated by AttackEnabled; the double attack, hold and release queries
        /// ignore that flag.
        /// </summary>
        public static bool ProcessInputAsKillBeatA() {
            if (!InputEnabled || !AttackEnabled) return false;
            return (_player.GetButtonDown("Attack_EnemyA") ||Input.GetMouseButtonDown(0));
            
        }

        public static bool ProcessInputAsKillBeatDouble()
        {
            if (!InputEnabled) return false;
            return ( _player.GetButtonDown("Attack_Double") || Input.GetMouseButtonDown(1));
        }

        public static bool ProcessDoubleAttackHold()
        {
            if (!InputEnabled) return false;
            return (_player.GetButton("Attack_Double")  || Input.GetMouseButton(1));
        }

        public static bool ProcessDoubleAttackReleased()
        {
            if (!InputEnabled) return false;
            return (_player.GetButtonUp("Attack_Double")  || Input.GetMouseButtonUp(1));
        }

        public static bool ProcessInputAsKillBeatAReleased() {
            if (!InputEnabled) return false;
            return (_player.GetButtonUp("Attack_EnemyA") || Input.GetMouseButtonUp(0));
        }

        public static bool ProcessAttackHold() {
            if (!InputEnabled) return false;
            return (_player.GetButton("Attack_EnemyA") || Input.GetMouseButton(0));
        }


        public static bool Pause() {
            if (!InputEnabled) return false;
            return _player.GetButtonDown("Pause");
        }

        public static bool InputNameChecks() {
            if (!InputEnabled) return false;
            return _player.GetButtonDown("MenuUp") || _player.GetButtonDown("MenuDown");
        }

        /// <summary>
        /// Attack_EnemyA counts as confirm only when LastInputUsed is not Mouse, so while the mouse
        /// is in use only the Confirm action confirms.
        /// </summary>
        public static bool Confirm() {
            if (!InputEnabled) return false;
            return (_player.GetButtonDown("Confirm")  ||
                    (_player.GetButtonDown("Attack_EnemyA") && LastInputUsed != LastController.Mouse));
        }

        public static bool Apply() {
            if (!InputEnabled) return false;
            return _player.GetButtonDown("Confirm");
        }

        public static bool Cancel() {
            if (!InputEnabled) return false;
            return _player.GetButtonDown("Cancel") || _player.GetButtonDown("Pause");
        }

        /// <summary>
        /// Uses GetButton, so it stays true on every frame while Cancel or Pause is held, whereas
        /// Cancel fires only on the press frame; Close reacts to Cancel alone and ignores Pause.
        /// </summary>
        public static bool Back() {
            if (!InputEnabled) return false;
            return _player.GetButton("Cancel")  || _player.GetButton("Pause");
        }

        public static bool Close() {
            if (!InputEnabled) return false;
            return _player.GetButtonDown("Cancel");
        }

        
        public static void FirstInputCaching() {
            AssignRewiredPlayer(0);
        }

        public static bool ProcessMultiTouch() {
            if (InputEnabled == false) return false;
            return Input.touchCount > 1;
        }

        /// <summary>
        ///     Aux function to analyse touch phases
        /// </summary>
        /// <param name="phase"></param>
        /// <returns></returns>
        private static bool TouchCheck(TouchPhase phase) {
            if (InputEnabled == false) return false;
            // The touchCount guard keeps GetTouch(0) from being called when there are no touches.
            if (Input.touchCount > 0) return (Input.GetTouch(0).phase == phase);
            return false;
        }
        /// <summary>
        /// Returns the screen-space position of touch 0. It checks neither InputEnabled nor the
        /// touch count, so callers must make sure a touch exists before calling it.
        /// </summary>
        public static Vector3 GetTouchPosition() {
            Vector2 touchPosition = Input.touches[0].position;
            Vector2 position = Input.GetTouch(0).position;
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y,Camera.main.nearClipPlane));
            Debug.Log("TOUCHHH "+worldPoint+"; "+position);
            return Input.GetTouch(0).position;
        }

        /// <summary>
        ///     Get the Rewired Player. Remember to change this if you have multiple Players!
        /// </summary>
        private static void AssignRewiredPlayer(int playerID) {
            // Assigns only while _player is null, so after the first assignment any other playerID
            // passed here is ignored.
            if (_player == null) _player = ReInput.players.GetPlayer(playerID);
        }
        [CanBeNull]
        public static Controller GetPlayerController() {
            if (_player == null) AssignRewiredPlayer(0);
            return _player?.controllers.GetLastActiveController();
        }

        /// <summary>
        /// Sets the controller type to Mouse but LastInputUsed to Keyboard, so Confirm accepts
        /// Attack_EnemyA until CheckLastInputUsed reclassifies the input.
        /// </summary>
        public static void SetMouseAsDefaultControl() {
            LastInputUsed = LastController.Keyboard;
            _currentControllerType = ControllerType.Mouse;

        }
        public static LastController CheckLastInputUsed(Controller controller) {
            // Mouse movement is read first, so any movement this frame takes priority over the
            // controller passed in.
            float x = Input.GetAxis("Mouse X");
            float y = Input.GetAxis("Mouse Y");
            if (ProcessAnyKey()) {
                _newKeyPressed = true;
            }
            // Unless a press has been latched and the mouse is still, the result is Mouse. For
            // example, after a key press with no mouse motion, control falls through to the type
            // checks, and later idle frames do the same until the mouse moves. The controller
            // argument is first used after this branch, so it may be null only while this branch
            // returns.
            if (x != 0 || y != 0 || _newKeyPressed == false) {
                LastInputUsed = LastController.Mouse;
                _currentControllerType = ControllerType.Mouse;
                _newKeyPressed = false;
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                return LastInputUsed;
            }
            ControllerType type = controller.type;
            // When the type is unchanged, only the cursor is synced to the existing LastInputUsed,
            // and the switch below is skipped.
            if (_currentControllerType == type) {
                _currentControllerType = type;
                Cursor.visible = LastInputUsed == LastController.Mouse;
                Cursor.lockState = Cursor.visible ? CursorLockMode.None : CursorLockMode.Locked;
                return LastInputUsed;
            }
            switch (type) {
                case ControllerType.Keyboard:
                    LastInputUsed = LastController.Keyboard;
                    Cursor.visible = false;
                    Cursor.lockState = CursorLockMode.Locked;
                    break;
                case ControllerType.Mouse:
                    LastInputUsed = LastController.Mouse;
                    _newKeyPressed = false;
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;
                    break;
                case ControllerType.Joystick:
                    LastInputUsed = DetermineConsoleType();
                    Cursor.visible = false;
                    Cursor.lockState = CursorLockMode.Locked;
                    break;
                // Custom controllers are classified like joysticks when the player has one;
                // DetermineConsoleType reads the joystick list. With none, like any other type.
                case ControllerType.Custom:
                    LastInputUsed = _player.controllers.Joysticks.Count > 0
                        ? DetermineConsoleType()
                        : LastController.Keyboard;
                    Cursor.visible = false;
                    Cursor.lockState = CursorLockMode.Locked;
                    break;
                default:
                    LastInputUsed = LastController.Keyboard;
                    Cursor.visible = false;
                    Cursor.lockState = CursorLockMode.Locked;
                    break;
            }

            _currentControllerType = type;
            return LastInputUsed;
        }

        /// <summary>
        ///     Get the last active controller of the Rewired Player
        /// </summary>
        /// <returns></returns>
        [CanBeNull]
        public static Controller GetGamepadController() {
            // Same lookup as GetPlayerController, but it dereferences _player without ?., so it
            // depends on AssignRewiredPlayer having produced a player.
            if (_player == null) AssignRewiredPlayer(0);
            return _player.controllers.GetLastActiveController();
        }

        /// <summary>
        ///     Determines what console is been used to play the game
        /// </summary>
        /// <returns></returns>
        private static LastController DetermineConsoleType() {
            // Reads the last joystick in the list (index Count - 1); with an empty list that index
            // would be -1, which is why the Custom case checks Count first.
            int controllerPosition = _player.controllers.Joysticks.Count - 1;
            //Get a GUID for hardware type
            System.Guid joystickType = _player.controllers.Joysticks[controllerPosition].hardwareTypeGuid;
            //Get the name of the controller
            string joystickName = _player.controllers.Joysticks[controllerPosition].name;
            if (joystickType == core.configs.GuidTable.GuidX360) {
                GenericController = false;
                return LastController.X360;
            }
            if (joystickType == core.configs.GuidTable.GuidVita ||
                joystickType == core.configs.GuidTable.GuidPs2 || joystickType == core.configs.GuidTable.GuidPs3 ||
                joystickType == core.configs.GuidTable.GuidPs4) {
                GenericController = false;
                return LastController.Sony;
            }
            if (joystickType == core.configs.GuidTable.GuidSwitchJoyConDual ||
                joystickType == core.configs.GuidTable.GuidSwitchHandheld ||
                joystickType == core.configs.GuidTable.GuidSwitchJoyConL ||
                joystickType == core.configs.GuidTable.GuidSwitchJoyConR ||
                joystickType == core.configs.GuidTable.GuidSwitchPro ||
                joystickType == core.configs.GuidTable.GuidGameCubeCont) {
                GenericController = false;
                return LastController.Switch;
            }
            // The name check runs after the GUID checks, so it catches pads whose name contains
            // "Pro Controller" but whose GUID is not in the table.
            if (joystickName.Contains("Pro Controller")) {
                GenericController = false;
                return LastController.Switch;
            }
            if (joystickType == core.configs.GuidTable.GuidSteam) {
                GenericController = false;
                return LastController.Steam;
            }
            if (joystickType == core.configs.GuidTable.GuidXOne) {
                GenericController = false;
                return LastController.XOne;
            }

            GenericController = true;
            return LastController.X360;
        }

        /// <summary>
        ///     Get the button mapped to keyboard on Input Manager
        /// </summary>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public static string GetKeyboardMappedKey(int actionId) {
            if (_player == null) AssignRewiredPlayer(0);
            // Returns the element name of the first keyboard map for the action, lowercased.
            return _player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, actionId, true)
                .elementIdentifierName.ToLower();
        }

        /// <summary>
        ///     Get the button mapped to joystick on Input Manager
        /// </summary>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public static string GetJoystickMappedButton(int actionId) {
            if (_player == null) AssignRewiredPlayer(0);
            return _player.controllers.maps
                .GetFirstButtonMapWithAction(ControllerType.Joystick, actionId, true).elementIdentifierName
                .ToLower();
        }
        
    }
}
