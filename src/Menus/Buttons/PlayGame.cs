/*
 * Starts a game once per object: plays the click sound for the chosen mode, fades BlackOverlay to
 * opaque over 1.65 s and the demo songs over 1.6 s, then after 1.7 s loads "SynchScene" through
 * LoadScene. _actionLaunched is never reset, so later calls on the same object are ignored.
 */
using System.Collections;
using Audio_SFX;
using core.utilities;
using core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Menus.Buttons
{
    public class PlayGame : MonoBehaviour
    {
        public SoundEffect PlaySoundEffectScript;
        public SoundEffect PlusSoundEffectScript;
        public ThemeSelectorManager ThemeSelector;
        public Image BlackOverlay;

        private LoadScene _loadScene;

        private bool _actionLaunched;
    
        private void Awake()
        {
            _loadScene = Finder.FindLoadScene();
        }

        public void FadeOutAndStartGame(bool defaultMode)
        {
            if (_actionLaunched)
            {
                return;
            }
            _actionLaunched = true;
            if (defaultMode)
            {
                PlaySoundEffectScript.PlayAudioSfx(PlaySoundEffectScript.EffectToLaunchOnClick);
            }
            else
            {
                PlusSoundEffectScript.PlayAudioSfx(PlaySoundEffectScript.EffectToLaunchOnClick);
            }
            // The overlay catches pointer clicks during the fade; LoadSynchScene turns this off
            // again.
            BlackOverlay.raycastTarget = true;
            // Stops any running tweens on the overlay before the new fade, so they don't compete
            // for its alpha.
            BlackOverlay.DOKill();
            BlackOverlay.DOFade(1, 1.65f);
            ThemeSelector.FadeOutDemoSongs(1.6f);

            // With the grandparent inactive this object is not active in the hierarchy and can't
            // start a coroutine, so only the fades run and no scene load follows.
            if (!transform.parent.parent.gameObject.activeSelf)
            {
                return;
            }
            EventDispatcher.OnStartGame();
            StartCoroutine(WaitAndStartGame());
        }

        private IEnumerator WaitAndStartGame()
        {
            var startTime = Time.time; 
            // 1.7 s outlasts both fades, so the screen is black before the scene changes.
            while(Time.time < startTime + 1.7f) 
            {
                yield return null; 
            }
            LoadSynchScene();
        }
        
        private void LoadSynchScene()
        {
            InputHandler.SetInputState(true);
            BlackOverlay.raycastTarget = false;
            _loadScene.LoadNewScene("SynchScene");
        }
    
        private void LoadHowToPlay()
        {
            core.Loader.GoToScene(core.configs.Scenes.Order.VideoScene);
        }
    }
}
