/*
 * Keeps the shield icon's two rings spinning in opposite directions and drives its shield-to-score
 * animation. StartAddedPoints stops the spins, rotates the icon back to zero, shows the clone with
 * the bonus label and plays the add-score animation. ResetShieldIcon waits two seconds before
 * going back to idle and restarting the spins. EndedAddedAnim and AddSpreeShield forward to
 * ScoreManager and SpreeShieldManager.
 */
using System.Collections;
using core.configs;
using core.utilities;
using DG.Tweening;
using Player;
using TMPro;
using UnityEngine;

namespace Code.Scripts.Game.UI
{
    public class ShieldIcon : MonoBehaviour
    {
        public Transform OutCircle;
        public Transform SubCircle;
        public GameObject ShieldIconClone;
        public SpreeShieldManager SpreeShield;
        public TextMeshProUGUI ShieldPoints;
        public float RotationSpeed;
        private Animator _shieldAnimator;
        private Tween _outCircleRotation;
        private Tween _subCircleRotation;
        private ScoreManager _scoreManager;
        private const float _standbyTime = 2f;

        private void Start()
        {
            _shieldAnimator = GetComponent<Animator>();
            _scoreManager = Finder.FindScoreManager();
            StartRotation();
        }

        private void StartRotation()
        {
            RotateEndless(OutCircle, 360);
            RotateEndlessNew(SubCircle, -360);
        }
        
        /// <summary>
        /// Each loop adds another 360 degrees over RotationSpeed seconds. Incremental loops keep
        /// turning instead of snapping back.
        /// </summary>
        private void RotateEndless(Transform elemenTransform, int direction)
        {
            _outCircleRotation = elemenTransform.DORotate(new Vector3(0, 0, direction), RotationSpeed, RotateMode.LocalAxisAdd)
                .SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
        
        private void RotateEndlessNew(Transform elemenTransform, int direction)
        {
            _subCircleRotation = elemenTransform.DORotate(new Vector3(0, 0, direction), RotationSpeed, RotateMode.LocalAxisAdd)
                .SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }

        public void StartAddedPoints()
        {
            _outCircleRotation.Kill();
            _subCircleRotation.Kill();
            transform.DORotate(new Vector3(0, 0, 0), 0.1f, RotateMode.Fast);
            ShieldIconClone.SetActive(true);
            // The label counts 10000 per current shield, so 3 shields show "+30000".
            ShieldPoints.text = "+" + Shields.CurrentShields * 10000;
            _shieldAnimator.Play("shieldicon_addScoreAlt");
        }

        public void EndedAddedAnim()
        {
            _scoreManager.AddShieldPoints();
        }
        
        /// <summary>
        /// The two-second wait uses Time.time, so it stretches or shrinks with Time.timeScale.
        /// </summary>
        public IEnumerator ResetShieldIcon()
        {
            float startTime = Time.time;
            while (Time.time < startTime + _standbyTime)
            {
                yield return null;
            }
            ShieldIconClone.SetActive(false);
            _shieldAnimator.Play("shieldicon_idle");
            
            StartRotation();
        }
        
        public void AddSpreeShield()
        {
            SpreeShield.AddSpreeShield();
        }
    }
}
