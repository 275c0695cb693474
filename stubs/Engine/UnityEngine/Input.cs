// Stand-in for Unity's UnityEngine.Input (touches, mouse, keys, buttons, axes) fed only by StandIn.InputFeed: a headless version for the game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        /// <summary>
        /// This is set once, when the finger goes down, and is not changed as the touch moves,
        /// unlike Unity, where it is the time since the touch last changed.
        /// </summary>
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }

        // The object a `click` put the finger on: a touch that UI object takes, not the touch regions under it.
        internal GameObject On { get; set; }
    }

    public static class Input
    {
        internal enum FeedKind
        {
            TouchDown,
            TouchMove,
            TouchUp,
            PressButton,
            HoldButton,
            ReleaseButton,
            PressKey
        }

        internal struct FeedEvent
        {
            public FeedKind Kind;
            public Vector2 Point;
            public GameObject On;
            public string Name;
            public KeyCode Key;
        }

        private static readonly Queue<FeedEvent> _queue = new Queue<FeedEvent>();
        private static readonly HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysOneFrame = new HashSet<KeyCode>();
        private static readonly HashSet<string> _buttonsHeld = new HashSet<string>();
        private static readonly HashSet<string> _buttonsDown = new HashSet<string>();
        private static readonly HashSet<string> _buttonsUp = new HashSet<string>();
        private static readonly HashSet<string> _buttonsOneFrame = new HashSet<string>();
        private static readonly List<Collider2D> _hovered = new List<Collider2D>();

        private static readonly List<Touch> _touches = new List<Touch>();
        private static Vector2 _pointer;
        private static bool _pointerKnown;
        // The object whose rect a touch landed on: its colliders are what the pointer is over.
        private static GameObject _pointerOn;

        internal static void Reset()
        {
            _queue.Clear();
            _keysHeld.Clear();
            _keysDown.Clear();
            _keysUp.Clear();
            _keysOneFrame.Clear();
            _buttonsHeld.Clear();
            _buttonsDown.Clear();
            _buttonsUp.Clear();
            _buttonsOneFrame.Clear();
            _hovered.Clear();
            _touches.Clear();
            _pointer = Vector2.zero;
            _pointerKnown = false;
            _pointerOn = null;
        }

        internal static void Enqueue(FeedEvent e) => _queue.Enqueue(e);

        /// <summary>The input step of a frame: last frame's one-frame presses end, queued input is applied.</summary>
        internal static void BeginFrame()
        {
            _keysDown.Clear();
            _keysUp.Clear();
            _buttonsDown.Clear();
            _buttonsUp.Clear();
            foreach (KeyCode k in _keysOneFrame)
            {
                _keysHeld.Remove(k);
                _keysUp.Add(k);
            }
            _keysOneFrame.Clear();
            foreach (string b in _buttonsOneFrame)
            {
                _buttonsHeld.Remove(b);
                _buttonsUp.Add(b);
            }
            _buttonsOneFrame.Clear();

            _touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < _touches.Count; i++)
            {
                Touch held = _touches[i];
                held.phase = TouchPhase.Stationary;
                _touches[i] = held;
            }

            bool touchChanged = false;
            while (_queue.Count > 0)
            {
                FeedEvent e = _queue.Peek();
                bool isTouch = e.Kind == FeedKind.TouchDown || e.Kind == FeedKind.TouchMove || e.Kind == FeedKind.TouchUp;
                // One touch change a frame, but fingers put down together land in the same frame.
                if (isTouch && touchChanged && !(e.Kind == FeedKind.TouchDown && _touches[_touches.Count - 1].phase == TouchPhase.Began)) break;
                _queue.Dequeue();
                switch (e.Kind)
                {
                    case FeedKind.TouchDown:
                        // A finger goes down beside those held; the first one (touch 0) is the mouse.
                        if (_touches.Count == 0)
                        {
                            _pointer = e.Point;
                            _pointerOn = e.On;
                            _pointerKnown = true;
                        }
                        _touches.Add(new Touch { position = e.Point, phase = TouchPhase.Began, deltaTime = Time.FrameTime, On = e.On });
                        touchChanged = true;
                        break;
                    case FeedKind.TouchMove:
                        // The most recent finger slides to the point; the first one takes the pointer with it.
                        if (_touches.Count > 0)
                        {
                            Touch moved = _touches[_touches.Count - 1];
                            moved.position = e.Point;
                            moved.phase = TouchPhase.Moved;
                            _touches[_touches.Count - 1] = moved;
                            if (_touches.Count == 1) _pointer = e.Point;
                            touchChanged = true;
                        }
                        break;
                    case FeedKind.TouchUp:
                        // The most recent finger is lifted.
                        if (_touches.Count > 0)
                        {
                            Touch lifted = _touches[_touches.Count - 1];
                            lifted.phase = TouchPhase.Ended;
                            _touches[_touches.Count - 1] = lifted;
                            touchChanged = true;
                        }
                        break;
                    case FeedKind.PressButton:
                        _buttonsDown.Add(e.Name);
                        _buttonsHeld.Add(e.Name);
                        _buttonsOneFrame.Add(e.Name);
                        break;
                    case FeedKind.HoldButton:
                        if (_buttonsHeld.Add(e.Name)) _buttonsDown.Add(e.Name);
                        _buttonsOneFrame.Remove(e.Name);
                        break;
                    case FeedKind.ReleaseButton:
                        if (_buttonsHeld.Remove(e.Name)) _buttonsUp.Add(e.Name);
                        _buttonsOneFrame.Remove(e.Name);
                        break;
                    case FeedKind.PressKey:
                        _keysDown.Add(e.Key);
                        _keysHeld.Add(e.Key);
                        _keysOneFrame.Add(e.Key);
                        break;
                }
            }
        }

        /// <summary>
        /// OnMouseEnter for colliders that come under the pointer (touch 0 stands for the mouse): those of the
        /// object a touch landed on, else those at the pointer's point.
        /// </summary>
        internal static void UpdateMouseOver()
        {
            // Hovering is found from Collider2D components only, whereas Unity also sends mouse
            // events for 3D colliders.
            if (!_pointerKnown) return;
            List<Collider2D> now;
            if (_pointerOn != null)
            {
                now = new List<Collider2D>(Array.FindAll(_pointerOn.GetComponents<Collider2D>(), c => c.isActiveAndEnabled));
            }
            else
            {
                Camera cam = Camera.main;
                if (cam == null) return;
                now = Physics2D.CollidersAt(cam.ScreenToWorldPoint(new Vector3(_pointer.x, _pointer.y, cam.nearClipPlane)));
            }
            foreach (Collider2D c in now)
            {
                if (!_hovered.Contains(c)) Runtime.SendToScripts(c.gameObject, "OnMouseEnter", null);
            }
            foreach (Collider2D c in _hovered)
            {
                if (!now.Contains(c) && Object.IsAlive(c)) Runtime.SendToScripts(c.gameObject, "OnMouseExit", null);
            }
            _hovered.Clear();
            _hovered.AddRange(now);
        }

        // ----- touches and mouse -----

        public static int touchCount => _touches.Count;

        public static Touch[] touches => _touches.ToArray();

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= _touches.Count) throw new ArgumentException("Index out of bounds.");
            return _touches[index];
        }

        public static Vector3 mousePosition => new Vector3(_pointer.x, _pointer.y, 0f);

        /// <summary>
        /// Only button 0 is ever held, and it follows touch 0; every other button gives false,
        /// unlike Unity, which also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) =>
            button == 0 && _touches.Count > 0 && _touches[0].phase != TouchPhase.Ended && _touches[0].phase != TouchPhase.Canceled;

        public static bool GetMouseButtonDown(int button) => button == 0 && _touches.Count > 0 && _touches[0].phase == TouchPhase.Began;

        public static bool GetMouseButtonUp(int button) => button == 0 && _touches.Count > 0 && _touches[0].phase == TouchPhase.Ended;

        // ----- keys -----

        public static bool anyKeyDown => _keysDown.Count > 0 || _buttonsDown.Count > 0 || GetMouseButtonDown(0);

        public static bool GetKey(KeyCode key)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) return GetMouseButton(key - KeyCode.Mouse0);
            return _keysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) return GetMouseButtonDown(key - KeyCode.Mouse0);
            return _keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) return GetMouseButtonUp(key - KeyCode.Mouse0);
            return _keysUp.Contains(key);
        }

        // ----- buttons and axes -----

        public static bool GetButton(string buttonName) => _buttonsHeld.Contains(buttonName);
        /// <summary>
        /// An unknown name gives false here and in GetButton and GetButtonUp, unlike Unity, which
        /// throws an ArgumentException for a button that is not set up in the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => _buttonsDown.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => _buttonsUp.Contains(buttonName);
        /// <summary>
        /// This reads 1 while a button of the same name is held and 0 otherwise, unlike Unity,
        /// which gives a smoothed value from -1 to 1 and throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => _buttonsHeld.Contains(axisName) ? 1f : 0f;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Percent = 37,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        LeftCommand = 310,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335,
        JoystickButton6 = 336,
        JoystickButton7 = 337,
        JoystickButton8 = 338,
        JoystickButton9 = 339,
        JoystickButton10 = 340,
        JoystickButton11 = 341,
        JoystickButton12 = 342,
        JoystickButton13 = 343,
        JoystickButton14 = 344,
        JoystickButton15 = 345,
        JoystickButton16 = 346,
        JoystickButton17 = 347,
        JoystickButton18 = 348,
        JoystickButton19 = 349
    }
}
