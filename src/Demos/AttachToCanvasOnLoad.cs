/*
 * Keeps this object alive across scene loads, and after every load re-parents it under the canvas
 * that the finder returns, so it stays inside the new scene's UI.
 */
using core.utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Demos
{
    public class AttachToCanvasOnLoad : MonoBehaviour
    {
        private void OnEnable()
        {
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }

        private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            transform.SetParent(Finder.FindCanvas());
        }
    }
}
