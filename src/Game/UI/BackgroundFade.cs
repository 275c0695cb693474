/*
 * Drives the alpha of a full-screen black Image with DOTween to darken or reveal the scene, and
 * chains the next end-of-song, end-of-game or game-over step from the GameManager. Each fade-out
 * is a coroutine that waits one second of game time, then tweens alpha to 0. The fade-ins tween
 * alpha to 1 over two seconds straight away. Every follow-up coroutine is started on this
 * component, so it runs only while this object stays active. The references are cached in Start,
 * so no method here should be called before Start has run.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class BackgroundFade : MonoBehaviour
    {
        private GameManager _gameManager;
        private ObjectReference _objectReference;
        private Image _backgroundImage;

        private const float TimeToFadeOut = 1f;

        private void Start()
        {
            _gameManager = FindObjectOfType<GameManager>();
            _objectReference = FindObjectOfType<ObjectReference>();
            _backgroundImage = GetComponent<Image>();
        }

        public IEnumerator FadeOutBlack()
        {
            var startTime = Time.time;
            while (Time.time < startTime + TimeToFadeOut)
            {
                yield return null;
            }

            _backgroundImage.DOFade(0, 2f);
        }

        public IEnumerator FadeOutBlackFinishedSong()
        {
            var startTime = Time.time;
            while (Time.time < startTime + TimeToFadeOut)
            {
                yield return null;
            }

            // The final-data coroutine starts as the one-second fade begins, not after it ends.
            _backgroundImage.DOFade(0, 1f);
            StartCoroutine(_gameManager.ShowFinalDataFinishedSong());
        }

        public IEnumerator FadeOutBlackFinishedGame()
        {
            var startTime = Time.time;
            while (Time.time < startTime + TimeToFadeOut)
            {
                yield return null;
            }

            _backgroundImage.DOFade(0, 2f);
            StartCoroutine(ShowSubmarine());
        }

        private IEnumerator ShowSubmarine()
        {
            var startTime = Time.time;
            // Two seconds matches the preceding fade-out, so the submarine appears once the
            // background is clear.
            while (Time.time < startTime + 2)
            {
                yield return null;
            }

            _objectReference.SubmarineObject.SetActive(true);
            StartCoroutine(_gameManager.CaptureFinishedGame());
        }

        public void FadeInBlackGameOver()
        {
            _backgroundImage.DOFade(1, 2f);
            core.utilities.AudioHelper.FadeOutAudio("Screen_Glitch", 0f, 2.75f, null, true, true);
            StartCoroutine(_gameManager.ShowGameOverSubElements());
        }

        public void FadeInBlackFinishedSong()
        {
            _backgroundImage.DOFade(1, 2f);
        }

        public void FadeInBlackFinishedGame()
        {
            _backgroundImage.DOFade(1, 2f);
            StartCoroutine(_gameManager.ShowFinishedGameSubElements());
        }
    }
}
