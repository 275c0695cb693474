// Stand-in host API: boots the engine stand-in with the game's scene list and runs its frames (not part of Unity).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    /// <summary>One entry of the build list: a scene name and the code that builds its objects.</summary>
    public sealed class SceneSetup
    {
        public SceneSetup(string name, Action build)
        {
            Name = name;
            Build = build;
        }

        public string Name;
        public Action Build;
    }

    /// <summary>Text components (UI Text, TextMeshPro) show their visible text through this.</summary>
    public interface IVisibleText
    {
        string VisibleText { get; }
    }

    /// <summary>The host's handle on the engine: boot, frames, prefabs, and the per-frame hook for plug-ins.</summary>
    public static class Engine
    {
        /// <summary>Raised every frame after all Update calls, before coroutines resume.</summary>
        public static event Action Updating;

        /// <summary>Raised by Boot before the first scene loads: plug-ins clear their static state.</summary>
        public static event Action Resetting;

        public static bool QuitRequested => Runtime.QuitRequested;

        /// <summary>
        /// Fresh state (objects, time, input, PlayerPrefs, scenes, Quit flag; objects of an earlier boot count as destroyed),
        /// then scene 0 is loaded at once and its Awake/OnEnable run. The data folder is dataPath, else GAME_DATA_DIR,
        /// else ~/.local/share/game-data.
        /// </summary>
        public static void Boot(IReadOnlyList<SceneSetup> buildList, string dataPath = null)
        {
            Runtime.Reset();
            Runtime.BuildList = new List<SceneSetup>(buildList);
            Application.SetDataFolder(dataPath);
            PlayerPrefs.Load();
            if (Resetting != null)
            {
                foreach (Delegate d in Resetting.GetInvocationList())
                {
                    try
                    {
                        ((Action)d)();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            if (Runtime.BuildList.Count > 0) Runtime.LoadNow(0, LoadSceneMode.Single, null);
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Frame() => Runtime.Frame();

        /// <summary>Runs frames for that much unscaled game time (60 a second); stops early when the game quits.</summary>
        public static void Run(float seconds)
        {
            long frames = (long)Math.Round(seconds * 60.0);
            for (long i = 0; i < frames && !Runtime.QuitRequested; i++) Runtime.Frame();
        }

        /// <summary>
        /// Makes an object a prefab template: out of its scene (no messages, not found by Find or FindObjectOfType),
        /// kept until the next Boot. Instantiate of it gives an active copy in the active scene with Awake/OnEnable run.
        /// </summary>
        public static GameObject Prefab(GameObject template)
        {
            Transform t = template.transform;
            if (t._parent != null) t.DetachFromParentOrScene();
            Runtime.MoveRootToScene(template, Runtime.PrefabScene);
            template._activeSelf = true;
            return template;
        }

        /// <summary>Scene objects (loaded scenes, then DontDestroyOnLoad), hierarchy order: each root, then its children depth first.</summary>
        public static IEnumerable<GameObject> AllObjects => Runtime.AllSceneObjects();

        internal static void RaiseUpdating()
        {
            if (Updating == null) return;
            foreach (Delegate d in Updating.GetInvocationList())
            {
                try
                {
                    ((Action)d)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
