/*
 * Drives the loading scene. On `Awake` it resets pause, reads the target build index from
 * `PlayerPrefs` and starts a coroutine chain. That chain waits 0.2 s, unloads unused assets,
 * collects garbage, waits for the end of the frame, waits 0.05 s more and then loads the target
 * scene asynchronously. There is also a second path: once `_unloadedAll` is set, `Update` loads
 * the same scene on any key press.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

using core;
using core.configs;
using core.utilities;

namespace Game
{
    public class ScenesLoader : MonoBehaviourBase
    {
        public GameObject LoadingSprite;
        public GameObject LoadingBeats;
        public GameObject KeyPresserText;
        public GameObject SonarLogo;
        public GameObject HowToPlayShower;

        private PauseController _pauseController;

        /// <summary>
        /// Both lapses are in seconds and are measured with `Time.time`, which is scaled time, so
        /// they depend on `Time.timeScale`.
        /// </summary>
        private const float LoadAwaitLapse = 0.05f;
        private const float UnloadAwaitLapse = 0.2f;

        private AsyncOperation _asyncUnload;
        private AsyncOperation _asyncLevel;

        private bool _unloadedAll;
        /// <summary>
        /// Build index of the scene to load. `PlayerPrefs.GetInt` returns 0 when the
        /// "CurrentSceneLoaded" key is missing, which selects the first scene in the build.
        /// </summary>
        private int _nextScene;

        private GameManager _gameManager;

        private void Awake()
        {
            DualShockLightManager.SetDS4Light(Colors.DS4Colors.Startup);
            _pauseController = Finder.FindPauseController();
            _gameManager = FindObjectOfType<GameManager>();
            _unloadedAll = false;
            LoadScene();
        }

        private void LoadScene()
        {
            _pauseController.ResetPauseOnSceneChange();
            _nextScene = PlayerPrefs.GetInt("CurrentSceneLoaded");
            SonarLogo.SetActive(true);
            HowToPlayShower.SetActive(false);
            // Raises a paused or slowed `timeScale` to 1, since a value of 0 would keep the
            // `Time.time` waits in the coroutines from ever ending; values above 1 are kept.
            Time.timeScale = Time.timeScale < 1 ? 1 : Time.timeScale;
            StartCoroutine(UnloadPreviousAndLoadNext());
        }

        private IEnumerator UnloadPreviousAndLoadNext()
        {
            float startTime = Time.time;

            // Wait for Lapse Force
            while (Time.time < startTime + UnloadAwaitLapse)
            {
                yield return null;
            }

            // Start Unloading Previous Scene
            _asyncUnload = GarbageManager.UnloadAssets();

            // Polls once per frame until the asset unload reports done, before garbage collection
            // and loading begin.
            while (!_asyncUnload.isDone)
            {
                yield return null;
            }

            if (!_asyncUnload.isDone)
                yield break;

            // Collect Garbage
            GarbageManager.Collect();
            
            yield return new WaitForEndOfFrame();
            
            StartLoadingScene();
        }

        private void StartLoadingScene()
        {
            StartCoroutine(LoadNextSceneAsync());
        }
        
        private IEnumerator LoadNextSceneAsync()
        {
            float startTime = Time.time;
            
            // Wait for Lapse Force
            while (Time.time < startTime + LoadAwaitLapse)
            {
                yield return null;
            }
            
            // Loads by build index and finishes this coroutine when the load operation completes.
            _asyncLevel = SceneManager.LoadSceneAsync(_nextScene);
            
            yield return _asyncLevel;
        }
        
        private IEnumerator LoadNextSceneAfterPress()
        {
            _asyncLevel = SceneManager.LoadSceneAsync(_nextScene);
        
            yield return _asyncLevel;
        }

        private void ShowPressKeyText()
        {
            _unloadedAll = true;
            LoadingSprite.SetActive(false);
            LoadingBeats.SetActive(false);
            KeyPresserText.SetActive(true);
        }

        /// <summary>
        /// Reads input only after `_unloadedAll` has been set, and clears the flag before starting
        /// the load, so a key held over several frames starts just one load.
        /// </summary>
        private void Update()
        {
            if (!_unloadedAll || !InputHandler.ProcessAnyKey())
                return;

            _unloadedAll = false;
            
            StartCoroutine(LoadNextSceneAfterPress());
        }
    }
}
