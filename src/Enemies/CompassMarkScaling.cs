/*
 * Scales and fades a compass mark from the distance between two colliders while scaling is on. The
 * mark is hidden when it is outside the radar. The scale may only shrink, and the first larger
 * value switches scaling off and resets the cap.
 */
using core;
using UnityEngine;

namespace Enemies
{
    public class CompassMarkScaling : MonoBehaviourBase
    {
        public tk2dSprite Sprite;
        public Collider2D BeatCollider;
        public Collider2D MetronomeCollider;
        public bool InRadar;

        /// <summary>
        /// A cap of 100 means the first value above 100 ends scaling at once.
        /// </summary>
        private float _previousScaleValue = 100f;
        private bool _scaling;

        private void Update()
        {
            if (!InRadar)
            {
                Sprite.scale = Vector3.zero;
                return;
            }

            CalculateScaleByDistance();
        }

        public void SetScaling(bool value)
        {
            _scaling = value;
        }

        private void CalculateScaleByDistance()
        {
            if (!_scaling) return;

            ColliderDistance2D distance = MetronomeCollider.Distance(BeatCollider);
            // Example: distance 10 gives scale 35 and alpha 1/35 × .8 ≈ .023; the mark gets larger
            // and fainter as the colliders move apart.
            float endValue = distance.distance * 3.5f;

            // Growth past the last value stops scaling and resets the cap for the next
            // SetScaling(true).
            if (endValue > _previousScaleValue)
            {
                _previousScaleValue = 100;
                SetScaling(false);
                return;
            }

            ApplyScaleAndAlphaValues(endValue);
        }

        private void ApplyScaleAndAlphaValues(float endValue)
        {
            _previousScaleValue = endValue;
            Sprite.scale = new Vector3(endValue, endValue, 1);
            Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b,
                1f / endValue * .8f);
        }
    }
}
