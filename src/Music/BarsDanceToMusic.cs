/*
 * Drives three blend shapes on a mesh from audio analyzer values. It adds up frame time, and once
 * the total passes IntervalBetweenChecks it updates the shapes and starts the count again from
 * zero.
 */
using System.Collections.Generic;
using System.Linq;
using core.utilities;
using UnityEngine;

namespace Music
{
    public class BarsDanceToMusic : core.MonoBehaviourBase
    {
        public SkinnedMeshRenderer BarBlendShape;

        public AudioAnalyzer MusicAnalyzer;

        public float IntervalBetweenChecks = 0.001f;
        private readonly List<float> _blendWeights = Enumerable.Repeat(0.0f, 3).ToList();

        private float _waitForNextCheck;

        private void Awake()
        {
            ResetTime();
        }

        private void ResetTime()
        {
            _waitForNextCheck = 0;
        }

        private void Update()
        {
            // The check runs before time is added, so the frame after a reset only accumulates and
            // never animates.
            if (_waitForNextCheck > IntervalBetweenChecks)
            {
                AnimateGrid();
                ResetTime();
                return;
            }

            AwaitTime();
        }

        private void AnimateGrid()
        {
            for (var i = 0; i < _blendWeights.Count; i++)
            {
                // Values from music analyzer
                var currentWeight = (MusicAnalyzer.Calculate()[i] * (i + 1)) * 15;

                // Calculate is called again for each index. The weight is value × (i + 1) × 15,
                // floored, so 0.5 at index 2 gives 22.5 and sets 22.
                BarBlendShape.SetBlendShapeWeight(i, Mathf.FloorToInt(currentWeight));
            }
        }

        private void AwaitTime()
        {
            _waitForNextCheck += Time.deltaTime;
        }
    }
}
