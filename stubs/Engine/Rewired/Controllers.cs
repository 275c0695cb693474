// Stand-in for Rewired's controllers and maps (Controller, Keyboard, Mouse, Joystick, ControllerMap, ActionElementMap,
// DualShock4Extension, controller templates): a headless keyboard-and-mouse setup with no pads.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public delegate void PlayerActiveControllerChangedDelegate(Player player, Controller controller);

    public interface IControllerTemplate
    {
    }

    public interface IControllerTemplateAxis
    {
    }

    public abstract class Controller
    {
        private readonly Extension _extension;

        internal Controller(ControllerType type, string name, Extension extension = null)
        {
            this.type = type;
            this.name = name;
            _extension = extension;
        }

        public ControllerType type { get; }

        public string name { get; }

        public T GetExtension<T>() where T : Extension
        {
            return _extension as T;
        }

        public abstract class Extension
        {
        }
    }

    public abstract class ControllerWithMap : Controller
    {
        internal ControllerWithMap(ControllerType type, string name, Extension extension = null) : base(type, name, extension)
        {
        }
    }

    public sealed class Keyboard : ControllerWithMap
    {
        internal Keyboard() : base(ControllerType.Keyboard, "Keyboard")
        {
        }
    }

    public sealed class Mouse : ControllerWithMap
    {
        internal Mouse() : base(ControllerType.Mouse, "Mouse")
        {
        }
    }

    public sealed class Joystick : ControllerWithMap
    {
        internal Joystick(string name, Guid hardwareTypeGuid, Extension extension) : base(ControllerType.Joystick, name, extension)
        {
            this.hardwareTypeGuid = hardwareTypeGuid;
        }

        public Guid hardwareTypeGuid { get; }
    }

    /// <summary>One binding of a map: an action bound to a keyboard key.</summary>
    public class ActionElementMap
    {
        internal ActionElementMap(int actionId, KeyCode keyCode)
        {
            this.actionId = actionId;
            this.keyCode = keyCode;
        }

        public int actionId { get; }

        public KeyCode keyCode { get; internal set; }

        public string elementIdentifierName => KeyName(keyCode);

        /// <summary>Rewired's keyboard element name for a key: "Space", "Up Arrow", "Keypad 0", "/", ...</summary>
        internal static string KeyName(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.Slash: return "/";
                case KeyCode.Backslash: return "\\";
                case KeyCode.Equals: return "=";
                case KeyCode.Minus: return "-";
                case KeyCode.Comma: return ",";
                case KeyCode.Period: return ".";
                case KeyCode.Semicolon: return ";";
                case KeyCode.Quote: return "'";
                case KeyCode.BackQuote: return "`";
                case KeyCode.LeftBracket: return "[";
                case KeyCode.RightBracket: return "]";
                case KeyCode.KeypadDivide: return "Keypad /";
                case KeyCode.KeypadMultiply: return "Keypad *";
                case KeyCode.KeypadMinus: return "Keypad -";
                case KeyCode.KeypadPlus: return "Keypad +";
                case KeyCode.KeypadPeriod: return "Keypad .";
                case KeyCode.KeypadEquals: return "Keypad =";
            }
            string text = key.ToString();
            if (text.StartsWith("Alpha", StringComparison.Ordinal))
            {
                return text.Substring(5);
            }
            return Regex.Replace(text, "(?<=[a-z])(?=[A-Z0-9])", " ");
        }
    }

    /// <summary>A player's bindings for one controller type (here only the keyboard has one).</summary>
    public class ControllerMap
    {
        private readonly List<ActionElementMap> _maps = new List<ActionElementMap>();

        internal ControllerMap() { }

        internal IList<ActionElementMap> AllMaps => _maps.AsReadOnly();

        internal ActionElementMap FirstWithAction(int actionId) => _maps.Find(m => m.actionId == actionId);

        internal ActionElementMap FirstWithKey(KeyCode key) => _maps.Find(m => m.keyCode == key);

        /// <summary>
        /// Each action keeps at most one keyboard binding in this stub. Binding an action that
        /// already has one changes its key rather than adding a second, whereas a Rewired map can
        /// hold several element maps for the same action.
        /// </summary>
        internal void Bind(int actionId, KeyCode key)
        {
            ActionElementMap map = FirstWithAction(actionId);
            if (map == null)
            {
                _maps.Add(new ActionElementMap(actionId, key));
            }
            else
            {
                map.keyCode = key;
            }
        }

        internal void Remove(ActionElementMap map) => _maps.Remove(map);

        internal void Clear() => _maps.Clear();
    }
}

namespace Rewired.ControllerExtensions
{
    /// <summary>The light bar of a DualShock 4 pad: keeps the colour set on it.</summary>
    public sealed class DualShock4Extension : Controller.Extension
    {
        private Color _lightColor = Color.clear;

        internal DualShock4Extension()
        {
        }

        public Color GetLightColor() => _lightColor;

        public void SetLightColor(Color color) => _lightColor = color;

        public void StopLightFlash()
        {
            // No flash is ever running on a headless pad; the steady colour stays.
        }
    }
}
