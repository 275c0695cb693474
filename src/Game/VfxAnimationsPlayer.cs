/*
 * Plays the per-theme sonar, background and particle animations, and manages a standby sonar shown
 * between themes. LaunchAnimations stores the theme index, cancels or hides the standby and
 * reloads the skin. It then plays, on ThemeFxAnimations 0, 1 and 2, the state named at that index
 * in the matching list. So each list needs an entry for every theme, and ThemeFxAnimations needs
 * at least three animators.
 */
using System.Collections;
using System.Collections.Generic;
using core.configs;
using static core.configs.Values;
using UnityEngine;
using UnityEngine.Video;
using core.utilities;

namespace Game
{
    public class VfxAnimationsPlayer : MonoBehaviour
    {
        public SkinsHandler SkinsManager;

        public List<string> SonarAnimations;
        public List<string> BackgroundAnimations;
        public List<string> ParticlesAnimations;

        public List<Animator> ThemeFxAnimations;

        /// <summary>
        /// A value of -1 means no theme has launched yet. GetCurrentSkinIndex adds one, so it
        /// returns 0 in that case and 1 for theme 0.
        /// </summary>
        public int CurrentTheme = -1;

        private bool _enteredStandBy;

        /// <summary>
        /// Set while ShowStandby waits; a launch in that wait clears it, so the standby stays hidden.
        /// </summary>
        private bool _standbyPending;

        public GameObject SonarStandby;
        public GameObject SonarStandByOut;
        public Animator SonarStandByOutAnimator;

        /// <summary>
        /// Waits one second before showing the standby sonar, unless a theme launches meanwhile.
        /// </summary>
        public IEnumerator ShowStandby()
        {
            _standbyPending = true;
            var startTime = Time.time;
            while (Time.time < startTime + 1f)
            {
                yield return null;
            }

            if (!_standbyPending) yield break;
            _standbyPending = false;
            _enteredStandBy = true;
            ManageStandby(true);
        }

        public void ManageStandby(bool activated)
        {
            SonarStandby.SetActive(activated);
        }

        /// <summary>
        /// Only plays the out animation if standby was actually entered, so a launch before the
        /// one-second delay ends skips it, and the standby waiting to show is not shown.
        /// </summary>
        private void HideStandby()
        {
            _standbyPending = false;
            if (!_enteredStandBy)
            {
                return;
            }

            SonarStandby.SetActive(false);
            // The out object stays active until WaitAndLaunchRadarPulse turns it off, 2.55 seconds
            // after the launch.
            SonarStandByOut.SetActive(true);
            SonarStandByOutAnimator.Play("SonarFx_animOut");
            _enteredStandBy = false;
        }

        public void LaunchAnimations(int activeSong)
        {
            CurrentTheme = activeSong;
            HideStandby();
            SkinsManager.LoadCurrentSkin();
            StartCoroutine(WaitAndLaunchRadarPulse());
            PlayEffectAnimation(0, SonarAnimations);
            PlayEffectAnimation(1, BackgroundAnimations);
            PlayEffectAnimation(2, ParticlesAnimations);
        }

        private void PlayEffectAnimation(int fxIndex, List<string> effectAnimationsList, List<Avatar> animAvatarsList = null)
        {
            ThemeFxAnimations[fxIndex].gameObject.SetActive(true);
            if (animAvatarsList != null)
            {
                // A theme index past the end of the avatar list clears the avatar instead of
                // throwing.
                ThemeFxAnimations[fxIndex].avatar = CurrentTheme < animAvatarsList.Count ? animAvatarsList[CurrentTheme] : null;
            }

            // Layer -1 plays the first state found with that name. A normalized time of 0 restarts
            // the state even if it is already playing.
            ThemeFxAnimations[fxIndex].Play(effectAnimationsList[CurrentTheme], -1, 0f);
        }

        private IEnumerator WaitAndLaunchRadarPulse()
        {
            var startTime = Time.time;

            while (Time.time < startTime + 2.55f)
            {
                yield return null;
            }

            AudioHelper.LaunchTheme("Radar_Appear", false, 0.9f);
            SonarStandByOut.SetActive(false);
        }

        public void StopAnimations()
        {
            // Deactivating each animator's object is what hides the effects, and the next launch
            // reactivates them.
            for (var a = 0; a < ThemeFxAnimations.Count; a++)
            {
                ThemeFxAnimations[a].StopPlayback();
                ThemeFxAnimations[a].gameObject.SetActive(false);
            }
        }

        public int GetCurrentSkinIndex()
        {
            return CurrentTheme + 1;
        }
    }
}
