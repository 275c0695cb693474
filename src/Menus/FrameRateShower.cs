/*
 * Shows frames per second averaged over half-second windows. Frames and elapsed time accumulate
 * until 0.5 s; the next frame computes the rate and resets, so 30 frames in 0.5 s gives 60. The
 * label shows the latest value every frame, and 0 before the first window completes.
 */
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Menus
{
    public class FrameRateShower : MonoBehaviour
    {
        public TextMeshProUGUI FPSvalue;

        private int _frameCounter;
        private float _timeCounter;
        private float _lastFramerate;
        private const float RefreshTime = .5f;

        private void Update()
        {
            // If refresh time hasn't passed, add and move on
            if (_timeCounter < RefreshTime)
            {
                _timeCounter += Time.deltaTime;
                _frameCounter++;
            }
            else
            {
                _lastFramerate = _frameCounter / _timeCounter;
                _frameCounter = 0;
                _timeCounter = 0.0f;
            }

            // Display it
            FPSvalue.text = _lastFramerate.ToString(CultureInfo.InvariantCulture);
        }
    }
}
