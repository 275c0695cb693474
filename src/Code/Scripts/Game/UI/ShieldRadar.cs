/*
 * Animates a three-ring shield radar. The outer and inner transforms spin in opposite directions,
 * the rings fade out one after another when the shield goes, and they fade back in with glow
 * sprites and a flash when it returns. AppearShield stores its rotation time, and
 * DisappearShieldCoroutine uses that value to bring the shield back right away while Shields still
 * reports integrity and a positive status.
 */
using DG.Tweening;
using System.Collections;
using core.configs;
using UnityEngine;

namespace Code.Scripts.Game.UI
{
    public class ShieldRadar : MonoBehaviour
    {
        public Transform OutCircleTransform;
        public Transform InCircleTransform;
        [SerializeField] private float _fadeOutDisappearTime = 0.25f;
        [SerializeField] private float _fadeInDisappearTime = 0.2f;
        [SerializeField] private float _fadeFlashTime = 0.4f;
        [SerializeField] public SpriteRenderer OuterCircle;
        [SerializeField] public SpriteRenderer MiddleCircle;
        [SerializeField] public SpriteRenderer InterCircle;
        [SerializeField] public SpriteRenderer Flash;
        [SerializeField] public Sprite OuterGlow;
        [SerializeField] public Sprite MiddleGlow;
        [SerializeField] public Sprite InterGlow;
        [SerializeField] public Sprite OuterNormal;
        [SerializeField] public Sprite MiddleNormal;
        [SerializeField] public Sprite InterNormal;
        private float _rotationTime;
        
        /// <summary>
        /// AppearShield calls this each time: the rings' earlier endless tweens are killed before
        /// the new ones start.
        /// </summary>
        public void StartRotation(float rotation){
            _rotationTime = rotation;
            RotateEndless(OutCircleTransform, 360);
            RotateEndless(InCircleTransform, -360);
        }

        private void RotateEndless(Transform elemenTransform, int direction)
        {
            // Killing the tweens already on this transform keeps repeated StartRotation calls from
            // stacking extra spins.
            elemenTransform.DOKill();
            elemenTransform.DORotate(new Vector3(0, 0, direction), _rotationTime, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
        
        public void DisappearShield()
        {
            StartCoroutine(DisappearShieldCoroutine());
        }

        private IEnumerator DisappearShieldCoroutine()
        {
            Sequence sequenceSprites = DOTween.Sequence();

            // The rings fade inner, middle, then outer, each over _fadeOutDisappearTime; with the
            // default 0.25 s that is 0.75 s in all.
            sequenceSprites.Append(InterCircle.DOFade(0, _fadeOutDisappearTime)).Append(MiddleCircle
                .DOFade(0, _fadeOutDisappearTime)).Append(OuterCircle.DOFade(0, _fadeOutDisappearTime));
            
            yield return sequenceSprites.WaitForCompletion();
            if (Shields.CheckShieldIntegrity() && Shields.GetShieldStatus() > 0)
            {    
                StartCoroutine(AppearShield(_rotationTime));
            }
            
        }

        /// <summary>
        /// Inner and middle fade in one after the other, 0.2 s each by default. The outer fade then
        /// starts without being awaited while the flash fades in over _fadeFlashTime. After a brief
        /// pause, the normal sprites return and the flash fades out.
        /// </summary>
        public IEnumerator AppearShield(float rotationTime)
        {
            StartRotation(rotationTime);
            OuterCircle.sprite = OuterGlow;
            MiddleCircle.sprite = MiddleGlow;
            InterCircle.sprite = InterGlow;
                
            Sequence sequenceSprites = DOTween.Sequence();

            sequenceSprites.Append(InterCircle.DOFade(1, _fadeInDisappearTime)).Append(MiddleCircle
                .DOFade(1, _fadeInDisappearTime));

            yield return sequenceSprites.WaitForCompletion();
            OuterCircle.DOFade(1, _fadeInDisappearTime);

            
            yield return Flash.DOFade(1, _fadeFlashTime).WaitForCompletion();

            float startTime = Time.time;
            while (Time.time < startTime + 0.005f) 
            {
                yield return null;
            }
            InterCircle.sprite = InterNormal;
            MiddleCircle.sprite = MiddleNormal;
            OuterCircle.sprite = OuterNormal;
            Flash.DOFade(0, 0.4f);
        }
    }
}
