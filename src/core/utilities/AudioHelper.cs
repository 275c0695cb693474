/*
 * Wraps MasterAudio playback, fades and stops for named sound groups, plus button sound toggles.
 * LaunchTheme can attach one end-of-sound callback: it turns input off and subscribes
 * ThemeEndAction to the playing variation. That handler turns input back on and runs the cached
 * action. The static fields are shared by all callers, so only the latest end action and stored
 * clip are kept.
 */
using System;
using Audio_SFX;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

namespace core.utilities
{
    public static class AudioHelper
    {
        public static AudioClip ClipBeingPlayed;
        private static Action _cachedAction;
        private static SoundGroupVariation _endActionVariation;

        public static void LaunchTheme(string themeName, bool fadeIn = false, float volumePercentage = 1.0f,
            float? pitch = null, float delaySoundTime = 0.0f, string variationName = null,
            double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false,
            Action onEndAction = null, bool storeClipInfo = false)
        {
            // The group volume is set before playing; with fadeIn it is then dropped to 0 and
            // faded back up to volumePercentage over 0.75 seconds.
            MasterAudio.SetGroupVolume(themeName, volumePercentage);

            var objectPlaying = MasterAudio.PlaySound(themeName, volumePercentage, pitch, delaySoundTime, variationName,
                timeToSchedulePlay, isChaining, isSingleSubscribedPlay);

            if (fadeIn)
            {
                FadeInAudio(themeName, volumePercentage);
            }

            if (onEndAction != null)
            {
                // Unsubscribing first keeps the handler from being attached twice to the same
                // variation, or left on the variation of an earlier theme, whose end would run
                // this callback.
                objectPlaying.ActingVariation.SoundFinished -= ThemeEndAction;
                if (_endActionVariation != null) _endActionVariation.SoundFinished -= ThemeEndAction;
                _endActionVariation = objectPlaying.ActingVariation;

                // A later LaunchTheme with an action replaces this one; only one pending end
                // action exists at a time.
                _cachedAction = onEndAction;

                // Input stays off until the variation raises SoundFinished, since only
                // ThemeEndAction turns it back on.
                InputHandler.SetInputState(false);
                objectPlaying.ActingVariation.SoundFinished += ThemeEndAction;
            }

            if (storeClipInfo)
            {
                ClipBeingPlayed = objectPlaying.ActingVariation.VarAudio.clip;
            }
        }

        public static void StopAudio(string themeName)
        {
            MasterAudio.StopAllOfSound(themeName);
        }

        public static bool CheckAudioIsPlaying(string themeName)
        {
            // Looks up the object named MasterAudio, then the child named themeName through
            // FindDeepChild, and reports whether the first AudioSource under it is playing. This
            // throws if no object named MasterAudio exists.
            return GameObject.Find("MasterAudio").transform.FindDeepChild(themeName).GetComponentInChildren<AudioSource>()
                .isPlaying;
        }

        private static void ThemeEndAction()
        {
            InputHandler.SetInputState(true);

            _cachedAction.Invoke();
        }

        public static void ButtonEnableSounds(Button button)
        {
            button.GetComponent<SoundEffect>().IsActive = true;
        }

        public static void ButtonDisableSounds(Button button)
        {
            button.GetComponent<SoundEffect>().IsActive = false;
        }

        public static void FadeInAudio(string themeName, float newVol = 1f)
        {
            MasterAudio.SetGroupVolume(themeName, 0);
            MasterAudio.FadeSoundGroupToVolume(themeName, newVol, 0.75f, null);
        }

        public static void FadeOutAudio(string themeName, float nextVolume, float fadeTime,
            Action completionCallback = null, bool willStopAfterFade = false, bool willResetVolumeAfterFade = false)
        {
            MasterAudio.FadeSoundGroupToVolume(themeName, nextVolume, fadeTime, completionCallback, willStopAfterFade,
                willResetVolumeAfterFade);
        }

        public static void FadeOutAndStop(string themeName)
        {
            // The stop runs in the fade's completion callback, after the 0.5-second fade to 0.
            MasterAudio.FadeSoundGroupToVolume(themeName, 0, 0.5f, () => { StopAudio(themeName); });
        }
        
        /// <summary>
        /// Read-once: returns the clip stored by LaunchTheme with storeClipInfo and clears it, so a
        /// second call returns null until another such launch.
        /// </summary>
        public static AudioClip GetCurrentlyPlayedAudioClip()
        {
            var clip = ClipBeingPlayed;
            
            ClipBeingPlayed = null;

            return clip;
        }
    }
}
