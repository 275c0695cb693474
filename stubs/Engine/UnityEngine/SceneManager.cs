// Stand-in for Unity's UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode) over the game's scene setups: a headless version for the game's scripts.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>
    /// This stub's Scene offers only name and handle; Unity's also exposes buildIndex, path,
    /// isLoaded and the root objects.
    /// </summary>
    public struct Scene : IEquatable<Scene>
    {
        private readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public string name => _data?.Name;
        public int handle => _data?.Handle ?? 0;

        public static bool operator ==(Scene lhs, Scene rhs) => ReferenceEquals(lhs._data, rhs._data);
        public static bool operator !=(Scene lhs, Scene rhs) => !(lhs == rhs);
        public bool Equals(Scene other) => this == other;
        public override bool Equals(object other) => other is Scene s && this == s;
        public override int GetHashCode() => handle;
        public override string ToString() => name;
    }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static void ResetEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            if (sceneLoaded == null) return;
            foreach (Delegate d in sceneLoaded.GetInvocationList())
            {
                try
                {
                    ((UnityAction<Scene, LoadSceneMode>)d)(scene, mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void RaiseUnloaded(Scene scene)
        {
            if (sceneUnloaded == null) return;
            foreach (Delegate d in sceneUnloaded.GetInvocationList())
            {
                try
                {
                    ((UnityAction<Scene>)d)(scene);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public static Scene GetActiveScene() => new Scene(Runtime.ActiveScene);

        private static int IndexOf(string sceneName)
        {
            for (int i = 0; i < Runtime.BuildList.Count; i++)
            {
                string n = Runtime.BuildList[i].Name;
                if (n == sceneName || sceneName.EndsWith("/" + n) || sceneName == n + ".unity" || sceneName.EndsWith("/" + n + ".unity")) return i;
            }
            return -1;
        }

        private static AsyncOperation Request(int buildIndex, string label, LoadSceneMode mode)
        {
            if (buildIndex < 0 || buildIndex >= Runtime.BuildList.Count)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            Runtime.RequestLoad(buildIndex, mode, op);
            return op;
        }

        public static void LoadScene(string sceneName) => Request(IndexOf(sceneName), sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Request(IndexOf(sceneName), sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Request(sceneBuildIndex, sceneBuildIndex.ToString(), LoadSceneMode.Single);

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            string name = sceneName;
            int i = IndexOf(sceneName);
            if (i >= 0) name = Runtime.BuildList[i].Name;
            Runtime.RequestUnload(name, op);
            return op;
        }
    }
}
