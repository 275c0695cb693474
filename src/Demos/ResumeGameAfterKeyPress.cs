/*
 * Drives the demo video screen. It fades in the how-to-play image, and on any key press or any
 * touch on the touch region it asks the scene loader to load SynchScene.
 */
using core;
using DG.Tweening;
using Menus;
using Rewired.ComponentControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Demos
{
    public class ResumeGameAfterKeyPress : MonoBehaviourBase
    {
        public Image HowToPlayImage;

        public VideoPlayer GameplayVideo;

        private TouchRegion _touch;
        private LoadScene _loadScene;

        private void Awake()
        {
            // Each lookup returns the first active object of its type. A LoadScene must exist, or
            // both the key handler and the touch handler throw.
            _touch = FindObjectOfType<TouchRegion>();
            _loadScene = FindObjectOfType<LoadScene>();
            // The game a key leads to is played in the default mode, as the menu's Play starts it.
            FindObjectOfType<Game.GameManager>().SetModeDefault();

            ShowHowToPlay();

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
            if (core.InputHandler.ProcessAnyKey())
            {
                _loadScene.LoadNewScene("SynchScene");
            }
        }

        private void OnTouchDown(PointerEventData touchInfo)
        {
            if (_touch == null)
            {
                return;
            }

            _loadScene.LoadNewScene("SynchScene");
        }

        private void ShowHowToPlay()
        {
            // Tweens the image's alpha to fully opaque over 2.25 s, starting from whatever alpha
            // the image has in the scene.
            HowToPlayImage.DOFade(1, 2.25f);
        }
    }
}
