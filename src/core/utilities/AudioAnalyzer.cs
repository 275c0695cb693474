/*
 * Turns the audio listener's spectrum into smoothed band levels. Calculate runs the steps in
 * order: sample, average into bands, then smooth. It returns the internal buffer array itself, so
 * its contents change on the next call.
 */
using UnityEngine;

namespace core.utilities
{
    public class AudioAnalyzer : MonoBehaviourBase
    {
        public FFTWindow SpectrumPrecission = FFTWindow.Hamming;

        private readonly float[] _spectrum = new float[64];
        private readonly float[] _freqBand = new float[6];
        private readonly float[] _bandBuffer = new float[6];
        private readonly float[] _bufferDecrease = new float[6];

        public float[] Calculate()
        {
            AnalyzeAudio();
            MakeFrequencyBands();
            BandBuffer();

            return _bandBuffer;
        }

        private void AnalyzeAudio()
        {
            // GetSpectrumData needs a power-of-two array of at least 64 entries, which _spectrum
            // provides.
            AudioListener.GetSpectrumData(_spectrum, 0, SpectrumPrecission);
        }

        /// <summary>
        /// Peaks are taken at once. Falling values drop by a step that starts at 0.005 and grows
        /// 20% per call (0.005, 0.006, 0.0072 …), so the decay speeds up.
        /// </summary>
        private void BandBuffer()
        {
            for (var g = 0; g < 6; ++g)
            {
                if (_freqBand[g] > _bandBuffer[g])
                {
                    _bandBuffer[g] = _freqBand[g];
                    _bufferDecrease[g] = 0.005f;
                }
                else if (_freqBand[g] < _bandBuffer[g])
                {
                    _bandBuffer[g] -= _bufferDecrease[g];
                    _bufferDecrease[g] *= 1.2f;
                }
            }
        }

        private void MakeFrequencyBands()
        {
            int count = 0;

            for (var i = 0; i < 5; ++i)
            {
                var avg = 0f;
                // Bands take 2, 4, 8, 16 and 32 bins in turn, and each bin is weighted by its
                // index + 1. Each band is divided by the running bin count, not its own size. So
                // band 0 is (s0·1 + s1·2) / 2 × 10, and band 1 sums weighted bins 2–5 and divides
                // by 6.
                var sampleCount = (int) Mathf.Pow(2, i) * 2;

                for (var j = 0; j < sampleCount; ++j)
                {
                    avg += _spectrum[count] * (count + 1);
                    count += 1;
                }

                avg /= count;
                _freqBand[i] = avg * 10;
            }
        }
    }
}
