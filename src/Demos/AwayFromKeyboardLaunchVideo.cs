/*
 * Watches for idle time across scenes and sends the player to the video scene after 45 real
 * seconds with no key or touch. Update polls each frame. Touches arrive through the touch region's
 * event and only set a flag, which the next poll consumes. While the gameplay video scene is
 * active, the clock is held at the current time.
 */
using core;
using core.configs;
using Rewired.ComponentControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Demos
{
    public class AwayFromKeyboardLaunchVideo : MonoBehaviour
    {
        private TouchRegion _touch;
        private float _totalTime;
        private float _counter;
        private bool _touched;
        
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _totalTime = Time.realtimeSinceStartup;
            _touch = FindObjectOfType<TouchRegion>();

            if (_touch != null)
            {
                _touch.PointerDownEvent += OnTouchDown;
            }
        }

        private void OnDestroy()
        {
            if (_touch != null)
            {
                _touch.PointerDownEvent -= OnTouchDown;
            }
        }

        private void Update()
        {
            AfkCheck();
        }

        private void AfkCheck()
        {
            // The scene name must match exactly. Inside the video scene the start time keeps
            // moving, so leaving the scene opens a fresh 45 s window.
            if (SceneManager.GetActiveScene().name == "GameplayVideoScene")
            {
                _totalTime = Time.realtimeSinceStartup;
                _counter = 0;
            }
            else
            {
                AwayFromKeyboardCount();
            }
        }

        /// <summary>
        /// Any key or touch restarts the idle timer; after 45 s of real time without input it goes
        /// to the gameplay video scene.
        /// </summary>
        private void AwayFromKeyboardCount()
        {
            if (core.InputHandler.ProcessAnyKey() || _touched)
            {
                _counter = 0;
                _touched = false;
                _totalTime = Time.realtimeSinceStartup;

                return;
            }

            _counter = Time.realtimeSinceStartup;

            // _counter holds the current time, not an elapsed count. For example, with the last
            // input at 100 s, the player counts as idle once the clock passes 145 s.
            if (!(_counter > _totalTime + 45f))
            {
                return;
            }

            _counter = 0;
            _totalTime = Time.realtimeSinceStartup;
            // Time.timeScale is global, so setting it back to 1 keeps a slowed or frozen game from
            // carrying into the video scene.
            Time.timeScale = 1;
            Loader.GoToScene(Scenes.Order.VideoScene);
        }

        private void OnTouchDown(PointerEventData touchInfo)
        {
            if (_touch == null)
            {
                return;
            }

            _touched = true;
        }
    }
}
