/*
 * Places a finish-line sprite on the radar edge for a given time, fades it in when the finish-line
 * event fires, and breaks it when the metronome reaches it. The line can be broken only after a
 * two-second delay. The first metronome contact after that adds finish-line points, plays the
 * break animation, fades the line out over the enemy transition time, starts the VFX standby and
 * stops the metronome sparkles. The delay coroutine and the trigger share the _isShowing flag.
 */
using System.Collections;
using core;
using core.utilities;
using DG.Tweening;
using Game;
using Radar;
using UnityEngine;

namespace Code.Scripts.Game.UI
{
    public class FinishLineBehavior : MonoBehaviour
    {
        public RadarBase RadarBase;
        public tk2dSpriteAnimator FinishLineAnimator;
        public tk2dSprite FinishLineSprite;
        public tk2dSpriteCollectionData RadarCollection;
        public VfxAnimationsPlayer VfxAnimationsPlayer;

        private tk2dSprite _finishLineSprite;
        private GameManager _gameManager;
        private Player.ScoreManager _scoreManager;
        private MetronomeDetector _metronome;
        private bool _isShowing;

        /// <summary>
        /// The subscription here pairs with the removal in OnDestroy, and the serialized RadarBase
        /// field is replaced by the one found at runtime.
        /// </summary>
        private void Awake()
        {
            _isShowing = false;
            _finishLineSprite = GetComponent<tk2dSprite>();
            _gameManager = Finder.FindGameManager();
            _scoreManager = Finder.FindScoreManager();
            _metronome = Finder.FindMetronomeDetector();
            RadarBase = Finder.FindRadarBase();
            EventDispatcher.SetFinishLineEvent += ShowFinishLine;
            if (FinishLineAnimator != null)
            {
                FinishLineAnimator.AnimationCompleted = AnimationCompleted;
            }
        }

        private void OnDestroy()
        {
            EventDispatcher.SetFinishLineEvent -= ShowFinishLine;
        }

        public void SetFinishLine(float time)
        {
            // Maps the time to one of 64 sections of the arc, turns that section into an angle,
            // and places the line on the radar's circle at that angle and radius.
            var sectionInArc = RadarUtils.GetSectionInArc(64, time);
            var angleInRadar = RadarUtils.AngleInRadar(false, 64, sectionInArc);
            var onRadar = RadarUtils.PlaceOnRadar(RadarBase.GetCenter(), angleInRadar, RadarBase.GetRadius());
            transform.position = onRadar;
            var spriteRotation = new Vector3(0, 0, (float) -angleInRadar);
            transform.localRotation = Quaternion.Euler(spriteRotation);
            FinishLineSprite.SetSprite(RadarCollection, "endline");
        }

        private void ShowFinishLine()
        {
            _finishLineSprite.DOFade(1, 0.75f);
            StartCoroutine(SetFinishLineTrue());
        }
        
        /// <summary>
        /// Waits two seconds of scaled game time after the fade-in starts, then lets the trigger
        /// break the line.
        /// </summary>
        private IEnumerator SetFinishLineTrue()
        {
            var startTime = Time.time;
            while (Time.time < startTime + 2)
            {
                yield return null;
            }
            _isShowing = true;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Only objects on the metronome layer break the line, and only while it is showing;
            // clearing the flag keeps points from being added twice.
            if (other.gameObject.layer != (int)Layers.Metronome || !_isShowing) return;
            _scoreManager.AddFinishLinePoints();
            _isShowing = false;
            FinishLineAnimator.Play("EndlineBreak");
            StartCoroutine(SetLastAlpha());
            StartCoroutine(VfxAnimationsPlayer.ShowStandby());
            _metronome.StopAllSparkles();
        }

        /// <summary>
        /// Starts the fade to zero only once, on the first frame, and then just waits out the
        /// transition time. It stops early if the game has ended.
        /// </summary>
        private IEnumerator SetLastAlpha()
        {
            var startTime = Time.time;
            var startedFade = true;
            while (Time.time < startTime + _gameManager.EnemyTransitionTime)
            {
                if(_gameManager.GameHasEnded)
                    yield break;
                if (startedFade)
                {
                    _finishLineSprite.DOFade(0, _gameManager.EnemyTransitionTime);
                }
                startedFade = false;
                yield return null;
            }
        }

        /// <summary>
        /// Sparkles are also stopped whenever a clip on the finish-line animator completes.
        /// </summary>
        private void AnimationCompleted(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
        {
            _metronome.StopAllSparkles();
        }
    }
}
