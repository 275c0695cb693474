// Stand-in for Rewired's InputMapper: listens for the next keyboard key and binds it to an action in a keyboard
// map, swapping the key with the action that already had it.
using System;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class InputMapper
    {
        private static readonly KeyCode[] ModifierKeys =
        {
            KeyCode.LeftShift, KeyCode.RightShift, KeyCode.LeftControl, KeyCode.RightControl,
            KeyCode.LeftAlt, KeyCode.RightAlt, KeyCode.LeftCommand, KeyCode.RightCommand
        };

        private static readonly KeyCode[] KeyboardKeys = Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>()
            .Where(k => k != KeyCode.None && k < KeyCode.Mouse0).Distinct().ToArray();

        private Context _context;
        private int _startFrame;

        public static InputMapper Default => ReInput.DefaultMapper;

        public Options options { get; set; } = new Options();

        /// <summary>Raised once the key is bound; the data names the binding.</summary>
        public event Action<InputMappedEventData> InputMappedEvent;

        /// <summary>Listens from the next frame on; keys already down now are not taken.</summary>
        public bool Start(Context context)
        {
            _context = context;
            _startFrame = Time.frameCount;
            return true;
        }

        public void Stop() => _context = null;

        /// <summary>Run each frame after the scripts' Update: takes the first key that went down.</summary>
        internal void Poll()
        {
            if (_context == null || Time.frameCount <= _startFrame)
            {
                return;
            }
            foreach (KeyCode key in KeyboardKeys)
            {
                if (!Input.GetKeyDown(key) || (!options.allowKeyboardModifierKeyAsPrimary && ModifierKeys.Contains(key)))
                {
                    continue;
                }
                Context context = _context;
                _context = null;
                Bind(context, key);
                return;
            }
        }

        private void Bind(Context context, KeyCode key)
        {
            ControllerMap map = context.controllerMap;
            ActionElementMap target = context.actionElementMapToReplace ?? map.FirstWithAction(context.actionId);
            KeyCode oldKey = target?.keyCode ?? KeyCode.None;
            ActionElementMap duplicate = map.FirstWithKey(key);
            if (duplicate != null && duplicate != target)
            {
                if (oldKey == KeyCode.None)
                {
                    map.Remove(duplicate);
                }
                else
                {
                    duplicate.keyCode = oldKey;
                }
            }
            if (target == null)
            {
                map.Bind(context.actionId, key);
                target = map.FirstWithAction(context.actionId);
            }
            else
            {
                target.keyCode = key;
            }
            InputMappedEvent?.Invoke(new InputMappedEventData(target));
        }

        public sealed class Options
        {
            public bool allowAxes { get; set; } = true;

            /// <summary>Keys are bound without modifiers here, whatever this says.</summary>
            public bool allowKeyboardKeysWithModifiers { get; set; } = true;

            public bool allowKeyboardModifierKeyAsPrimary { get; set; } = true;
        }

        public sealed class Context
        {
            public int actionId { get; set; }

            public ControllerMap controllerMap { get; set; }

            public ActionElementMap actionElementMapToReplace { get; set; }
        }

        public sealed class InputMappedEventData
        {
            internal InputMappedEventData(ActionElementMap actionElementMap)
            {
                this.actionElementMap = actionElementMap;
            }

            public ActionElementMap actionElementMap { get; }
        }
    }
}
