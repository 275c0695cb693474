/*
 * Plays interface sounds for a UI element: a hover sound when the pointer enters, and a click
 * sound when a Button on the same object is clicked. A click either plays its effect at once, or
 * in wait mode blocks input, plays the click effect and invokes the completion callback once half
 * the clip has played. Effects other than the hover one also announce this object as the selected
 * button. After the game-start event, IsActive turns false and every playback through PlayAudioSfx
 * is muted.
 */
using core;
using core.utilities;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Audio_SFX
{
    public class SoundEffect : MonoBehaviourBase, IPointerEnterHandler
    {
        public string EffectToLaunchOnHover;

        public string EffectToLaunchOnClick;
        public string EffectToLaunchOnEmpty = "Reached_MenuEnd";

        public bool WillPlayHoverSound = true;

        public bool WillPlayClickSound = true;

        public bool WaitUntilFinished;

        public UnityEvent CompletionCallback;

        [FormerlySerializedAs("isActive")]
        public bool IsActive = true;

        private Button _optionButton;

        /// <summary>
        /// Subscribes to the start-game event so all interface sounds go silent once gameplay
        /// begins, hidden or not; the subscription ends with the object.
        /// </summary>
        private void Awake()
        {
            EventDispatcher.StartGameEvent += DisableAudioInteractions;

            if (WillPlayClickSound)
            {
                SetupButtonClick();
            }
        }

        /// <summary>
        /// Requires a Button on the same object. The click path is picked only once, here, so
        /// changing WaitUntilFinished or CompletionCallback later does not change the listener.
        /// </summary>
        private void SetupButtonClick()
        {
            _optionButton = GetComponent<Button>();

            if (WaitUntilFinished && CompletionCallback != null)
            {
                _optionButton.onClick.AddListener(PlayEffectDelayed);
            }
            else
            {
                _optionButton.onClick.AddListener(() => PlayAudioSfx(EffectToLaunchOnClick));
            }
        }

        private void OnDestroy()
        {
            EventDispatcher.StartGameEvent -= DisableAudioInteractions;
        }

        private void DisableAudioInteractions()
        {
            IsActive = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            PlayHoverSound();
        }

        public void PlayHoverSound()
        {
            if (WillPlayHoverSound && EffectToLaunchOnHover != "")
            {
                PlayAudioSfx(EffectToLaunchOnHover);
            }
        }

        public void PlayAudioSfx(string effectToLaunch)
        {
            // An empty name is ignored, so clearing an effect field in the inspector silences that
            // sound.
            if (!IsActive || effectToLaunch == "")
            {
                return;
            }

            AudioHelper.StopAudio(effectToLaunch);
            
            if (!AudioHelper.CheckAudioIsPlaying(effectToLaunch))
            {
                AudioHelper.LaunchTheme(effectToLaunch);
            }

            // This compares names by value, so a click effect that has the same name as the hover
            // effect does not raise the selection event.
            if (effectToLaunch != EffectToLaunchOnHover)
            {
                EventDispatcher.OnButtonSelected(gameObject);
            }
        }

        private void PlayEffectDelayed()
        {
            // Input stays disabled until the coroutine resumes. If the object is disabled or
            // destroyed during the wait, Unity stops the coroutine and the re-enable below never
            // runs.
            InputHandler.SetInputState(false);
            EventDispatcher.OnButtonSelected(gameObject);
            StartCoroutine(LaunchAndWait());
        }

        private IEnumerator LaunchAndWait()
        {
            AudioHelper.LaunchTheme(EffectToLaunchOnClick, storeClipInfo: true);

            // The wait is half the clip's length in unscaled time, so a zero timeScale does not
            // stall it. For example, a 1.2 s clip gives input back after 0.6 s.
            var effectLength = AudioHelper.GetCurrentlyPlayedAudioClip().length * 0.5f;

            yield return new WaitForSecondsRealtime(effectLength);

            InputHandler.SetInputState(true);
            CompletionCallback.Invoke();
        }
    }
}
