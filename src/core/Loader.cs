/*
 * Moves between scenes. GoToScene saves the target scene index in PlayerPrefs under
 * "CurrentSceneLoaded" and then opens the "LoadScreen" scene. The other two calls load or unload a
 * named scene alongside the current one, asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace core
{
    public static class Loader
    {
        public static void GoToScene(int nextScene)
        {
            StoreNextScene(nextScene);

            SceneManager.LoadScene("LoadScreen");
        }

        static void StoreNextScene(int nextScene)
        {
            PlayerPrefs.SetInt("CurrentSceneLoaded", nextScene);
        }

        public static void AddSceneToCurrent(string sceneName)
        {
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        public static void UnloadAddedScene(string sceneName)
        {
            SceneManager.UnloadSceneAsync(sceneName);
        }
    }
}
