/*
 * An image effect that, while active, sets a glitch material's shader parameters on every rendered
 * frame and blits the camera image through it. When inactive, it resets those parameters and
 * copies the image unchanged. Three timers, for flicker, upward flip and downward flip, gather
 * frame time weighted by their intensity. When a timer passes its randomly renewed threshold, it
 * rolls new random values. Displacement is rolled on its own every frame.
 */
using UnityEngine;

namespace Effects.Glitch
{
    public class GlitchScript : MonoBehaviour
    {
        //Glitch variables
        public Texture2D displacementMap;
        /// <summary>
        /// These are only starting thresholds. After a timer first fires, its threshold becomes a
        /// random value scaled by timeDivider.
        /// </summary>
        private float glitchupTime = 0.05f;
        private float glitchdownTime = 0.05f;
        private float flickerTime = 0.05f;
        /// <summary>
        /// Scales the random thresholds. At 0.001 the flicker threshold is at most 0.001, while a
        /// 60 fps frame at colorIntensity 0.5 adds about 0.008, so a roll happens almost every
        /// frame.
        /// </summary>
        public float timeDivider = 0.001f;
        
        //time variables
#pragma warning disable 0169, 0414
        private float glitchup;
        private float glitchdown;
        private float flicker;
#pragma warning restore 0169, 0414

        [Header("Glitch Intensity")]
        [Range(0, 1)] public float intensity;
        [Range(0, 1)] public float flipIntensity;
        [Range(0, 1)] public float colorIntensity;

        public Material material;
        public bool active;

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (!active)
            {
                // flip_down is not reset here, but the plain Blit below does not use the material.
                material.SetFloat("filterRadius", 0f);
                material.SetFloat("flip_up", 0f);
                material.SetFloat("displace", 0f);
                material.SetFloat("scale", 1f);

                Graphics.Blit(source, destination);

                return;
            }

            material.SetFloat("_Intensity", intensity);
            material.SetFloat("_ColorIntensity", colorIntensity);
            material.SetTexture("_DispTex", displacementMap);

            // The timer is weighted by colorIntensity, so at zero it never advances, and the check
            // below forces the radius back to 0.
            flicker += Time.deltaTime * colorIntensity;
            if (flicker > flickerTime)
            {
                material.SetFloat("filterRadius", Random.Range(-3f, 3f) * colorIntensity);
                // Vector4.one is converted to a Vector3, rotated about the view axis by up to 360
                // × colorIntensity degrees, and stored back with w set to 0.
                material.SetVector("direction", Quaternion.AngleAxis(Random.Range(0, 360) * colorIntensity, Vector3.forward) * Vector4.one);
                flicker = 0;
                flickerTime = Random.value * timeDivider;
            }

            if (colorIntensity == 0)
            {
                material.SetFloat("filterRadius", 0);
            }

            glitchup += Time.deltaTime * flipIntensity;
            if (glitchup > glitchupTime)
            {
                // Each roll flips with a chance of 10% of flipIntensity. At 0.5, about one roll in
                // twenty sets flip_up to a random value of up to 0.5.
                if (Random.value < 0.1f * flipIntensity)
                {
                    material.SetFloat("flip_up", Random.Range(0, 1f) * flipIntensity);
                }
                else
                {
                    material.SetFloat("flip_up", 0);
                }

                glitchup = 0;
                glitchupTime = Random.value / 10f * timeDivider;
            }
            if (flipIntensity == 0)
            {
                material.SetFloat("flip_up", 0);
            }

            glitchdown += Time.deltaTime * flipIntensity;
            if (glitchdown > glitchdownTime)
            {
                if (Random.value < 0.1f * flipIntensity)
                {
                    // flip_down counts down from 1, so 1 means no flip, mirroring flip_up's 0.
                    material.SetFloat("flip_down", 1 - Random.Range(0, 1f) * flipIntensity);
                }
                else
                {
                    material.SetFloat("flip_down", 1);
                }
                glitchdown = 0;
                glitchdownTime = Random.value / 10f * timeDivider;
            }
            if (flipIntensity == 0)
            {
                material.SetFloat("flip_down", 1);
            }

            // Each frame has a chance of 5% of intensity to displace. scale is re-rolled only on a
            // hit and otherwise keeps its last value; only the inactive branch resets it to 1.
            if (Random.value < 0.05 * intensity)
            {
                material.SetFloat("displace", Random.value * intensity);
                material.SetFloat("scale", 1 - Random.value * intensity);
            }
            else
            {
                material.SetFloat("displace", 0f);
            }

            Graphics.Blit(source, destination, material);
        }
    }
}
