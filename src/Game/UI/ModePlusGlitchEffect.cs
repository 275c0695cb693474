/*
 * Drives a menu image that flickers through glitch sprites and, once unlocked, plays the reveal of
 * a replacement button. Two timed coroutine loops share the frame counter _index: an idle loop
 * with long pauses runs while no object named "Compass" overlaps this trigger, and a faster loop
 * runs while one does. Each loop shows a glitch frame for 0.1 s, returns to the base frame, then
 * calls its Increment method, which restarts the same coroutine if the radar flag still matches.
 * TurnOffGlitch starts the unlock path: input is disabled, nine OffFrames are played, and then the
 * real button replaces this object and input is enabled again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using core.configs;
using core.utilities;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class ModePlusGlitchEffect : MonoBehaviour
    {
        public Image GlitchImage;

        public Sprite GlitchBaseFrame;

        public TextMeshProUGUI FakeModePlusText;

        public UIOptionSelectorBase PlaySelector;

        public UIOptionSelectorBase RankingSelector;

        public UIOptionSelectorBase OptionsSelector;

        public UIOptionSelectorBase ModePlusSelector;

        public GameObject ModePlusBtn;

        public List<Sprite> GlitchFrames;

        public List<Sprite> OffFrames;

        /// <summary>
        /// Shared by both glitch loops; it cycles 0..5, so GlitchFrames needs at least six sprites.
        /// </summary>
        private int _index;

        /// <summary>
        /// Position in OffFrames during the reveal; it runs 0..8, so OffFrames needs at least nine
        /// sprites.
        /// </summary>
        private int _indexOff;

        /// <summary>
        /// True while the Compass overlaps this trigger; it decides which loop restarts itself
        /// after each frame.
        /// </summary>
        private bool _inRadar;

        private void Awake()
        {
            GlitchIdle();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only a collider named exactly "Compass" switches loops; any other collider is
            // ignored.
            if(other.name == "Compass")
            {
                // Restarting at frame 0 gives the fast loop the same start each time the Compass
                // arrives.
                _index = 0;
                _inRadar = true;
                StopCoroutine(GlitchedIdle());
                StartCoroutine(GlitchedAnimation());
                AudioHelper.LaunchTheme("Screen_Glitch", false, 1f, null, 0f, null, null, false, false);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if(other.name == "Compass")
            {
                _index = 0;
                _inRadar = false;
                StopCoroutine(GlitchedAnimation());
                GlitchIdle();
            }
        }

        /// <summary>
        /// Shows the base frame, starts the slow loop, and fades out the glitch sound that the
        /// Compass entry started.
        /// </summary>
        private void GlitchIdle()
        {
            GlitchImage.sprite = GlitchBaseFrame;
            StopCoroutine(GlitchedAnimation());
            StartCoroutine(GlitchedIdle());
            AudioHelper.FadeOutAndStop("Screen_Glitch");
        }

        private IEnumerator GlitchedAnimation()
        {
            // Reseeds Unity's global random generator from the tick count before each frame's hold
            // time is drawn.
            UnityEngine.Random.InitState(Environment.TickCount);
            float startTime = Time.time;
            // Pause after the 0.1 s glitch frame, for example 0.6 s, so one cycle here takes 0.3
            // to 1.1 s.
            float frameTime = UnityEngine.Random.Range(0.2f, 1f);
            GlitchImage.sprite = GlitchFrames[_index];
            while(Time.time < startTime + 0.1f)
            {
                yield return null;
            }

            GlitchImage.sprite = GlitchBaseFrame;
            startTime = Time.time;
            while(Time.time < startTime + frameTime)
            {
                yield return null;
            }
            IncrementGlitch();
        }

        private IEnumerator GlitchedIdle()
        {
            UnityEngine.Random.InitState(Environment.TickCount);
            float startTime = Time.time;
            // The idle pause is longer, so one idle cycle takes 2.1 to 3.6 s.
            float frameTime = UnityEngine.Random.Range(2f, 3.5f);
            GlitchImage.sprite = GlitchFrames[_index];
            while(Time.time < startTime + 0.1f)
            {
                yield return null;
            }

            GlitchImage.sprite = GlitchBaseFrame;
            startTime = Time.time;
            while(Time.time < startTime + frameTime)
            {
                yield return null;
            }
            IncrementGlitchIdle();
        }

        private void IncrementGlitch()
        {
            // Wraps after index 5: 4 goes to 5, and 5 goes to 0.
            _index = _index < 5 ? _index + 1 : 0;
            // A loop that finds the flag changed does not restart, so its cycle ends there.
            if(_inRadar)
            {
                StopCoroutine(GlitchedAnimation());
                StartCoroutine(GlitchedAnimation());
            }
        }

        private void IncrementGlitchIdle()
        {
            _index = _index < 5 ? _index + 1 : 0;
            if(!_inRadar)
            {
                StopCoroutine(GlitchedIdle());
                StartCoroutine(GlitchedIdle());
            }
        }

        /// <summary>
        /// Input stays disabled from here until SetFakeModePlusTextAsUnlocked runs after the last
        /// reveal frame.
        /// </summary>
        public void TurnOffGlitch()
        {
            _indexOff = 0;
            core.InputHandler.SetInputState(false);
            StopCoroutine(GlitchedAnimation());
            StopCoroutine(GlitchedIdle());
            StartCoroutine(GlitchedAnimation());
            // GlitchOff runs alongside the fast loop and starts the reveal after 2 s.
            StartCoroutine(GlitchOff());
        }

        public void SetFakeModePlusTextAsUnlocked()
        {
            SwapModePlusButtons();
            core.InputHandler.SetInputState(true);
            // GetInt returns 0 when the key is missing, so the achievement is unlocked and counted
            // only the first time.
            if(PlayerPrefs.GetInt("TheTwist") == 0)
            {
                AchievementsManager.UnlockAchievement("Twist");
                PlayerPrefs.SetInt("TheTwist", 1);
                AchievementsManager.AddNewAchievementCompleted();
            }

        }

        private void SwapModePlusButtons()
        {
            ModePlusBtn.SetActive(true);
            // Deactivating this GameObject stops the coroutines running on it. The method keeps
            // running, so the selector links below are still set.
            gameObject.SetActive(false);
            SetButtonsRelations();
        }

        private void SetButtonsRelations()
        {
            // Right-hand navigation from the three menu selectors now leads to the real Mode Plus
            // selector.
            PlaySelector.SelectRight = ModePlusSelector;
            RankingSelector.SelectRight = ModePlusSelector;
            OptionsSelector.SelectRight = ModePlusSelector;
        }

        private IEnumerator GlitchOff()
        {
            float startTime = Time.time;
            while(Time.time < startTime + 2f)
            {
                yield return null;
            }
            StopCoroutine(GlitchedAnimation());
            StartCoroutine(PlayModePlusAppearAnimation());
            AudioHelper.LaunchTheme("Unlock_ModePlus", false, 1f, null, 0f, null, null, false, false);
        }

        private IEnumerator PlayModePlusAppearAnimation()
        {
            float startTime = Time.time;
            // Each OffFrames sprite is shown for about 0.059 s, so nine frames take about half a
            // second.
            GlitchImage.sprite = OffFrames[_indexOff];
            while(Time.time < startTime + 0.059f)
            {
                yield return null;
            }
            IncrementGlitchOff();
        }

        private void IncrementGlitchOff()
        {
            // Trace: after frame 7 is shown, the index becomes 8, frame 8 is shown and the text
            // turns white. After frame 8 it becomes 9, and the button swap runs.
            _indexOff++;
            if(_indexOff < 9)
            {
                StopCoroutine(PlayModePlusAppearAnimation());
                StartCoroutine(PlayModePlusAppearAnimation());
            }
            else
            {
                SetFakeModePlusTextAsUnlocked();
            }
            if(_indexOff == 8)
            {
                FakeModePlusText.color = Colors.White;
            }
        }
    }
}
