/*
 * A full-screen post effect with a drowning sequence. OnRenderImage pushes the public settings
 * into a material created on first use and blits the camera image through it. Update runs a state
 * machine over appearDrownImage, pumping, drowning and returnVignette, checked in that priority
 * order, which animates drownAmount and vignetteSpread. SetupDrowning is the entry point: true
 * starts the drown image growing, and false starts the return to the normal vignette. Both
 * animated values are clamped to 0–1 at the end of every Update.
 */
using UnityEngine;

namespace Effects
{
    public class VignetteScript : MonoBehaviour
    {
        public Shader vignetteShader;
        public Texture2D vignetteTexture;
        public Texture2D noiseTexture;
        public Texture2D drownTexture;

        //Effect Variables.
        public float bloomAmount;
        public float drownAmount;
        public bool flipX;
        public bool flipY;
        public bool enablePhotoFilter;
        public bool drowning; //player is hitting the water
        public float bumpingDrownSpeed;
        /// <summary>
        /// Seconds spent in the current timed state. SetupDrowning and every state change reset it.
        /// </summary>
        private float timePassed;
        public bool pumping; //pumping beginning
        public bool doNotRestartPump;
        public bool appearDrownImage;
        public bool returnVignette;

        public bool enableNoise = true;

        public float vignetteSpread = 1.0f;

        public float noiseXSpeed = 1.0f;
        public float noiseYSpeed = 1.0f;

        public float vignetteAmountDefault = 0.8f;

        public float brightnessAmount = 1.0f;
        public float saturationAmount = 1.0f;
        public float contrastAmount = 1.0f;

        public Color photoFilterColor = Color.white;

        //Drowning variables.
        public float timeToStartDrown = 0.3f;
        public float timeToStartDrownInit = 4.5f;

        /// <summary>
        /// The drownAmount at the moment drowning stopped, used as the starting value of the return
        /// fade.
        /// </summary>
        private float currentDrownAmount;

        private Material _curMaterial;

        /// <summary>
        /// While true, Pump raises drownAmount; while false, it lowers it.
        /// </summary>
        private bool pumpDirection = true;
        private float drowningTempValue = 0f;

        public float drownSpeed = 4;
        /// <summary>
        /// The material is created on first use from vignetteShader. HideAndDontSave keeps it out
        /// of the hierarchy and out of scene saves, so OnDestroy must destroy it explicitly.
        /// </summary>
        private Material material
        {
            get
            {
                if (_curMaterial == null)
                {
                    _curMaterial = new Material(vignetteShader) 
                    { 
                        hideFlags = HideFlags.HideAndDontSave
                    };
                }

                return _curMaterial;
            }
        }
        /// <summary>
        /// The runtime material goes with the effect.
        /// </summary>
        private void OnDestroy()
        {
            if (_curMaterial != null) Destroy(_curMaterial);
        }

        private void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {
            // Without a shader the method does nothing, so no material is ever created.
            if (vignetteShader != null)
            {
                if (flipX)
                {
                    material.SetFloat("_flipEffectX", 1f);
                }
                else
                {
                    material.SetFloat("_flipEffectX", 0f);
                }

                if (flipY)
                {
                    material.SetFloat("_flipEffectY", 1f);
                }
                else
                {
                    material.SetFloat("_flipEffectY", 0f);
                }

                material.SetFloat("_brightnessAmount", brightnessAmount);
                material.SetFloat("_satAmount", saturationAmount);
                material.SetFloat("_conAmount", contrastAmount);

                if (enableNoise)
                {
                    material.SetFloat("_applyNoise", 1f);
                }
                else
                {
                    material.SetFloat("_applyNoise", 0f);
                }

                if (enablePhotoFilter)
                {
                    material.SetFloat("_applyPhotoColor", 1f);
                }
                else
                {
                    material.SetFloat("_applyPhotoColor", 0f);
                }

                material.SetColor("_photoColor", photoFilterColor);

                // These checks use Unity's object-to-bool conversion, so an unassigned or
                // destroyed texture skips its block and the material keeps the values it was last
                // given.
                if (vignetteTexture)
                {
                    material.SetFloat("_VignetteAmount", vignetteSpread);
                    material.SetTexture("_VignetteTex", vignetteTexture);
                }

                if (noiseTexture)
                {
                    material.SetFloat("_NoiseXSpeed", noiseXSpeed);
                    material.SetFloat("_NoiseYSpeed", noiseYSpeed);
                    // A new random offset between -1 and 1 is sent every frame.
                    material.SetFloat("_RandomValue", Random.Range(-1.0f, 1.0f));
                    material.SetTexture("_NoiseTex", noiseTexture);
                }

                if (drownTexture)
                {
                    material.SetTexture("_DrownTex", drownTexture);
                    material.SetFloat("_DrownAmount", drownAmount);
                }

                Graphics.Blit(sourceTexture, destTexture, material);
            }
        }

        /// <summary>
        /// Resets the timer in both directions. Turning drowning off stops the pump and saves the
        /// current drownAmount, so the return fade starts from that value. Turning it on only
        /// raises appearDrownImage, which takes priority over the other states in Update.
        /// </summary>
        public void SetupDrowning(bool isDrowning)
        {
            drowning = isDrowning;
            timePassed = 0.0f;

            if (!drowning)
            {
                pumping = false;
                returnVignette = true;
                appearDrownImage = false;
                currentDrownAmount = drownAmount;
            }
            else
            {
                appearDrownImage = true;
            }
        }

        /// <summary>
        /// Moves drownAmount toward 1 or 0 at bumpingDrownSpeed × drownSpeed per second, and
        /// reverses direction at either bound. For example, with speeds 0.5 and 4 at 60 fps, each
        /// step is about 0.033 and a full sweep takes half a second. Pumping begins with
        /// bumpingDrownSpeed at 0, so the value holds still until that public field is given a
        /// nonzero value.
        /// </summary>
        private void Pump()
        {
            var speed = bumpingDrownSpeed * Time.deltaTime * drownSpeed;
            float drownValue;

            if (pumpDirection)
            {
                drownValue = drownAmount + speed;

                if (drownValue >= 1.0f)
                {
                    drownValue = 1.0f;
                    pumpDirection = !pumpDirection;
                }
            }
            else
            {
                drownValue = drownAmount - speed;

                if (drownValue <= 0f)
                {
                    pumpDirection = !pumpDirection;
                    drownValue = 0f;
                }
            }

            drownAmount = drownValue;
        }

        private void Update()
        {
            // These clamps run every frame, so inspector or outside values beyond the ranges are
            // pulled back before the next render.
            brightnessAmount = Mathf.Clamp(brightnessAmount, 0.0f, 5.0f);
            saturationAmount = Mathf.Clamp(saturationAmount, 0.0f, 5.0f);
            contrastAmount = Mathf.Clamp(contrastAmount, 0.0f, 6.0f);

            //blow up the water drown image
            if (appearDrownImage)
            {
                timePassed += Time.deltaTime;

                // After timeToStartDrownInit seconds (4.5 by default), the image is full: the
                // vignette is removed, pumping starts downward from 1, and this state ends.
                if (timePassed >= timeToStartDrownInit)
                {
                    timePassed = 0.0f;
                    vignetteSpread = 0f;
                    drownAmount = 1;
                    bumpingDrownSpeed = 0f;
                    pumpDirection = false;
                    pumping = true;
                    appearDrownImage = false;
                }
                else
                {
                    // A linear rise: at 2.25 s of a 4.5 s window, drownAmount is 0.5.
                    drownAmount = timePassed / timeToStartDrownInit;
                }
            }

            //pumping the drown effect
            else if (pumping)
            {
                Pump();
            }

            //the player keep being in trouble
            else if (drowning)
            {
                timePassed += Time.deltaTime;

                // When the window ends, the image state is raised again with the timer at 0, so on
                // the next frame drownAmount drops to near 0 and grows again over
                // timeToStartDrownInit.
                if (timePassed >= timeToStartDrown)
                {
                    timePassed = 0.0f;
                    vignetteSpread = 0f;
                    drownAmount = 1;
                    bumpingDrownSpeed = 0f;
                    appearDrownImage = true;
                }
                else
                {
                    drownAmount = timePassed / timeToStartDrown;
                    // The vignette shrinks as drowning rises. At 0.15 s of a 0.3 s window,
                    // drownAmount is 0.5 and vignetteSpread is 0.5 × 0.8 = 0.4.
                    vignetteSpread = (1.0f - drownAmount) * vignetteAmountDefault;
                }
            }

            //the game must return to normal after safe
            else if (returnVignette)
            {
                timePassed += Time.deltaTime;

                if (timePassed >= timeToStartDrown)
                {
                    timePassed = 0.0f;
                    vignetteSpread = vignetteAmountDefault;
                    drownAmount = 0.0f;
                    returnVignette = false;
                    appearDrownImage = false;
                }
                else
                {
                    var progress = timePassed / timeToStartDrown;
                    // Fades from the value saved in SetupDrowning. With 0.6 saved, drownAmount is
                    // 0.3 halfway through the 0.3 s window.
                    drownAmount = (1.0f - progress) * currentDrownAmount;
                    drowningTempValue = 0f;

                    // This is an exact float comparison. Unless the spread already equals the
                    // default, it is rebuilt from progress, so it restarts near 0 and reaches the
                    // default when the window ends.
                    if (vignetteSpread != vignetteAmountDefault)
                    {
                        vignetteSpread = progress * vignetteAmountDefault;
                    }
                }
            }

            // The final clamp keeps both values within 0–1 whatever a branch or outside write
            // produced. For example, a vignetteAmountDefault of 1.4 is cut to 1 here.
            vignetteSpread = Mathf.Clamp01(vignetteSpread);
            drownAmount = Mathf.Clamp01(drownAmount);
        }
    }
}
