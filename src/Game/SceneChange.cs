/*
 * Forwards Unity's scene loaded and unloaded notifications to `EventDispatcher` as scene-change
 * and scene-exit events. The handlers are attached only while this component is enabled, so
 * turning it off and on again does not register them twice.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using core;

namespace Game
{
    public class SceneChange : MonoBehaviour
    {
        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
            SceneManager.sceneUnloaded += OnLevelFinishedUnloading;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
            SceneManager.sceneUnloaded -= OnLevelFinishedUnloading;
        }

        private static void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            EventDispatcher.OnSceneChange();
        }

        private static void OnLevelFinishedUnloading(Scene scene)
        { 
            EventDispatcher.OnSceneExit();
        }
    }
}
