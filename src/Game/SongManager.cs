/*
 * Adds frame time to `TimePassed` while the current scene is "SonarScene". It re-finds
 * `GameManager`, and in that scene `NextTheme`, on start and on every scene-change event, and
 * unsubscribes when destroyed.
 */
using UnityEngine;

using Music;

namespace Game
{
    public class SongManager : MonoBehaviour
    {
        public bool SongPlaying;
        public float TimePassed;
        
        private GameManager _gameManager;
        private NextTheme _nextTheme;

        void Start()
        {
            core.EventDispatcher.SceneChangeEvent += SetNewScene;
            SetNewScene();
        }

        void OnDestroy()
        {
            core.EventDispatcher.SceneChangeEvent -= SetNewScene;
        }

        void SetNewScene()
        {
            _gameManager = FindObjectOfType<GameManager>();
            
            if (_gameManager.OnScene == "SonarScene")
            {
                _nextTheme = FindObjectOfType<NextTheme>();
            }
        }
        
        void Update()
        {
            // Outside "SonarScene" the timer does not advance, and `_nextTheme` may be from an
            // earlier scene or unset.
            if (_gameManager.OnScene != "SonarScene")
            {
                return;
            }
            // The condition holds only when `ActiveSong` is 11 and `SongPlaying` is false, and in
            // that case the timer pauses.
            if (_nextTheme.ActiveSong != 12 && _nextTheme.ActiveSong == 11 && !SongPlaying)
            {
               return; 
            }
        
            TimePassed += Time.deltaTime;
        }
    }
}
