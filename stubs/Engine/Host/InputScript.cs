// Stand-in for the device and the player: plays a typed input script into the engine stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// Boots the build list and plays an input script, one command a line:
    /// wait SECONDS, tap [X Y], down [X Y], double [X Y], up, press / hold / release ACTION, key NAME, click NAME,
    /// swipe left|right, type TEXT, screen, quit. Each input command takes one frame; a tap and a click take two, a swipe three.
    /// </summary>
    public static class InputScript
    {
        /// <summary>
        /// Runs the game from scene 0 through the script's commands; ends when they end, at quit or
        /// when the game quits. Returns the exit code.
        /// </summary>
        public static int Run(IReadOnlyList<SceneSetup> buildList, TextReader script, TextWriter output, string dataPath = null)
        {
            Engine.Boot(buildList, dataPath);
            string line;
            while (!Engine.QuitRequested && (line = script.ReadLine()) != null)
            {
                if (!Play(line.Trim(), output))
                {
                    break;
                }
            }

            return 0;
        }

        /// <summary>
        /// Plays one command; false once the script asks to quit.
        /// </summary>
        public static bool Play(string line, TextWriter output)
        {
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }

            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "wait":
                    Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    InputFeed.TouchDown(Point(argument));
                    Engine.Frame();
                    InputFeed.TouchUp();
                    Engine.Frame();
                    break;
                case "down":
                    InputFeed.TouchDown(Point(argument));
                    Engine.Frame();
                    break;
                case "double":
                    InputFeed.TouchDown(Point(argument));
                    InputFeed.TouchDown(Point(argument));
                    Engine.Frame();
                    break;
                case "up":
                    InputFeed.TouchUp();
                    Engine.Frame();
                    break;
                case "press":
                    InputFeed.PressButton(argument);
                    Engine.Frame();
                    break;
                case "hold":
                    InputFeed.HoldButton(argument);
                    Engine.Frame();
                    break;
                case "release":
                    InputFeed.ReleaseButton(argument);
                    Engine.Frame();
                    break;
                case "key":
                    InputFeed.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
                    Engine.Frame();
                    break;
                case "click":
                    Click(argument);
                    break;
                case "swipe":
                    Swipe(argument == "right");
                    break;
                case "type":
                    UserInterface.Type(argument);
                    Engine.Frame();
                    break;
                case "screen":
                    PrintScreen(output);
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine("script: unknown command '" + command + "'");
                    break;
            }

            return true;
        }

        /// <summary>
        /// Prints every visible text of the loaded scenes in hierarchy order (a fully transparent one is not visible).
        /// </summary>
        public static void PrintScreen(TextWriter output)
        {
            output.WriteLine("[screen " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "]");
            foreach (var gameObject in Engine.AllObjects.Where(o => o.activeInHierarchy))
            {
                foreach (var text in gameObject.GetComponents<IVisibleText>())
                {
                    if (text is Behaviour behaviour && !behaviour.enabled || string.IsNullOrWhiteSpace(text.VisibleText)
                        || text is UnityEngine.UI.Graphic graphic && graphic.color.a <= 0f)
                    {
                        continue;
                    }

                    output.WriteLine("  " + gameObject.name + ": " + text.VisibleText.Replace("\n", " / "));
                }
            }
        }

        /// <summary>
        /// A tap on the object, as on the device: the finger goes down on it (the pointer comes over its colliders and
        /// the UI takes the press), then lifts (the UI takes the click).
        /// </summary>
        private static void Click(string objectName)
        {
            var target = UserInterface.Find(objectName);
            if (target == null)
            {
                Engine.Frame();
                return;
            }

            InputFeed.TouchDown(UserInterface.ScreenPoint(target), target);
            Engine.Frame();
            InputFeed.TouchUp();
            Engine.Frame();
        }

        /// <summary>
        /// A finger dragged across the middle of the screen, to the left or to the right: down, moved, the UI takes
        /// the drag, up.
        /// </summary>
        private static void Swipe(bool right)
        {
            var from = new Vector2(Screen.width * (right ? 0.25f : 0.75f), Screen.height / 2f);
            var to = new Vector2(Screen.width - from.x, from.y);
            InputFeed.TouchDown(from);
            Engine.Frame();
            InputFeed.TouchMove(to);
            Engine.Frame();
            UserInterface.Drag(from, to);
            InputFeed.TouchUp();
            Engine.Frame();
        }

        private static Vector2 Point(string argument)
        {
            var parts = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 2
                ? new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture))
                : new Vector2(Screen.width / 2f, Screen.height / 2f);
        }
    }
}
