/*
 * Wraps SceneManager to return the currently active scene.
 */
using UnityEngine.SceneManagement;

namespace core
{
    public static class ScenesHandler
    {
        public static Scene GetCurrentScene()
        {
            return SceneManager.GetActiveScene();
        }
    }
}
