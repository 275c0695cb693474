/*
 * Plays the credits sequence and loads the main menu when it ends or when a cancel or skip action
 * arrives. Start fades in the first presentation, and chained HidePresentation and
 * DeactivateGameObject coroutines then show the credits title. After that, NextTitle, FadeIn and
 * FadeOut show each TitleSections entry in turn: the circle moves onto the entry, the black
 * overlay fades around it and the entry scales up. _activeTitle and _showedCreditsTitle carry the
 * position in this chain between coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using core;
using core.utilities;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Menus
{
    public class CreditsShower : MonoBehaviour
    {
        public GameObject Circle;
        public Animator CircleAnimation;
        public Image BlackOpacity;
        public GameObject FirstPresentation;
        public GameObject CreditsTitle;
        public List<GameObject> TitleSections;

        /// <summary>
        /// Starts at -1 so the increment after the credits title selects index 0.
        /// </summary>
        private int _activeTitle;
        private bool _showedCreditsTitle;
        /// <summary>
        /// Timings in seconds. DeactivateGoTime also serves as the scale target in ScaleGameObject.
        /// </summary>
        private const float TitleIsVisibleTime = 3.5f;
        private const float DeactivateGoTime = 2.5f;
        private const float FadeInTime = 1f;
        private const float FadeOutTime = 1.25f;
        private const float ScaleTime = 3.78f;
        private LoadScene _loadScene;

        private void Awake()
        {
            EventDispatcher.CancelActionEvent += BackToMenu;
            EventDispatcher.SkipActionEvent += BackToMenu;
            AudioHelper.LaunchTheme("Credits_Theme", false);
            DualShockLightManager.TurnOffDS4();
            _loadScene = GetComponent<LoadScene>();
        }

        private void Start()
        {
            _activeTitle = -1;
            BlackOpacity.DOFade(0, DeactivateGoTime);
            StartCoroutine(HidePresentation(FirstPresentation));
        }

        private void OnDestroy()
        {
            EventDispatcher.CancelActionEvent -= BackToMenu;
            EventDispatcher.SkipActionEvent -= BackToMenu;
        }

        private IEnumerator HidePresentation(GameObject title)
        {
            var startTime = Time.time;
            // Waits on Time.time, so a changed time scale stretches or shortens every wait in this
            // sequence.
            while (Time.time < startTime + TitleIsVisibleTime)
            {
                yield return null;
            }
            BlackOpacity.DOFade(1, DeactivateGoTime);
            StartCoroutine(DeactivateGameObject(title, DeactivateGoTime));
        }

        private void BackToMenu()
        {
            _loadScene.LoadNewScene("MainMenuScene");
        }

        private void NextTitle()
        {
            // Reached once the last entry's DeactivateGameObject increments past the end.
            if (_activeTitle >= TitleSections.Count)
            {
                BackToMenu();
                return;
            }

            CalculateTransformCircle();
            ActivateGameObject();
            StartCoroutine(FadeIn());
        }

        private void CalculateTransformCircle()
        {
            Circle.transform.position = TitleSections[_activeTitle].transform.position;
        }

        private void ScaleGameObject()
        {
            // The last entry and the entry eight from the end scale to 2; every other entry scales
            // to 2.5. For example, with 10 entries indices 9 and 2 get 2. With fewer than eight
            // entries the second check never matches.
            if (_activeTitle == TitleSections.Count - 1)
            {
                TitleSections[_activeTitle].transform.DOScale(2, ScaleTime);
                return;
            }
            if (_activeTitle == TitleSections.Count - 8)
            {
                TitleSections[_activeTitle].transform.DOScale(2, ScaleTime);
                return;
            }
            TitleSections[_activeTitle].transform.DOScale(DeactivateGoTime, ScaleTime);
        }

        private void ActivateGameObject()
        {
            TitleSections[_activeTitle].SetActive(true);
            Circle.SetActive(true);
        }

        private IEnumerator DeactivateGameObject(GameObject title, float time)
        {
            var startTime = Time.time;
            while (Time.time < startTime + time)
            {
                yield return null;
            }
            title.SetActive(false);
            Circle.SetActive(false);
            // On the first pass the credits title has not been shown, so it loops through
            // HidePresentation once; every later pass advances to the next section.
            if (_showedCreditsTitle)
            {
                _activeTitle++;
                NextTitle();
            }
            else
            {
                CreditsTitle.SetActive(true);
                BlackOpacity.DOFade(0, DeactivateGoTime);
                StartCoroutine(HidePresentation(CreditsTitle));
                _showedCreditsTitle = true;
            }
        }

        private IEnumerator FadeIn()
        {
            BlackOpacity.DOFade(0, FadeInTime);
            var startTime = Time.time;
            while (Time.time < startTime + 0.15f)
            {
                yield return null;
            }
            CircleAnimation.Play("drop_expand");
            ScaleGameObject();
            StartCoroutine(FadeOut());
        }

        private IEnumerator FadeOut()
        {
            var startTime = Time.time;
            // Each section lasts about 3.9 s from FadeIn: 0.15 s before the expand animation, 2.25
            // s here, then 1.5 s in DeactivateGameObject while the black overlay returns.
            while (Time.time < startTime + 2.25f)
            {
                yield return null;
            }
            // The music fades out only during the final section.
            if (_activeTitle == TitleSections.Count - 1)
            {
                AudioHelper.FadeOutAudio("Credits_Theme", 0f, 1.15f);
            }
            BlackOpacity.DOFade(1, FadeOutTime);
            StartCoroutine(DeactivateGameObject(TitleSections[_activeTitle], 1.5f));
        }
    }
}
