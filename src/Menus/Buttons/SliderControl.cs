/*
 * Binds a Slider to the music or SFX volume in AudioManager. Awake reads the stored volume into
 * the slider; every value change, by pointer or by left and right input, resizes the fill and
 * handle and sends the value back to AudioManager. Update steps the value only while the option
 * selector is selected, keeps Options.InSlider equal to that selection, and allows one step per
 * press through _checkButtonRelease.
 */
using core.utilities;
using core;
using Game;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menus.Buttons
{
    public class SliderControl : MonoBehaviour
    {
        public enum AudioType {MUSIC, SFX}
        
        public Button SelectorButton;
        public UIOptionSelectorBase Selector;
        public OptionsManager Options;
        
        public RectTransform FillRect;
        public RectTransform HandleRect;
        
        public AudioType AudioToHandle;
        
        public GameObject SelectorGraphic;
        
        private AudioManager _audioManager;
        
        private Slider _slider;
        private bool _selected;
        private bool _checkButtonRelease;
        private bool _detectInput;

        private void Awake()
        {
            _slider = GetComponent<Slider>();
            _audioManager = Finder.FindAudioManager();
            // Added before LoadPlayerSetup, so a loaded volume that differs from the slider's
            // starting value also redraws the graphic and is sent back to AudioManager.
            _slider.onValueChanged.AddListener((float a) =>
            {
                RedrawSliderGraphic();
            });
            LoadPlayerSetup();
        }

        private void RedrawSliderGraphic()
        {
            // Moves the top edge down by up to 24 units: value 1 gives 0, value 0.3 gives -24 ×
            // 0.7 = -16.8, value 0 gives -24.
            var offset = -24f * (1 - _slider.value);
            FillRect.offsetMax = new Vector2(FillRect.offsetMax.x, offset);
            HandleRect.offsetMax = new Vector2(HandleRect.offsetMax.x, offset);
            ApplySliderValue();
        }

        private void Update()
        {
            // While the selector is not selected the flag is cleared every frame and no input is
            // read.
            if (!Selector.AmISelected)
            {
                Options.InSlider = false;
                return;
            }

            Options.InSlider = true;
            
            // The first release after a step clears the gate and ends the frame, so a held
            // direction gives one step.
            if (InputHandler.ProcessOptionsRelease() || 
                InputHandler.ProcessNavigationRelease())
            {
                if (_checkButtonRelease)
                {
                    _checkButtonRelease = false;
                    return;
                }
            }

            if (_checkButtonRelease)
            {
                return;
            }

            if (InputHandler.ProcessAxisAsRight())
            {
                // Steps are 0.1; the Slider clamps to its own min and max, so at the end a step
                // changes nothing.
                ChangeSliderValue(.1f);
                return;
            }

            if (InputHandler.ProcessAxisAsLeft())
            {
                ChangeSliderValue(-.1f);
            }
        }

        private void ChangeSliderValue(float increment)
        {
            _slider.value += increment;
            _checkButtonRelease = true;
        }

        public void EnableUiControlsAgain()
        {
            if (!Selector.AmISelected)
            {
                return;
            }
            _selected = false;
            _detectInput = false;
            Selector.enabled = true;
            Selector.AmISelected = true;
            _checkButtonRelease = false;
            Options.InSlider = false;
            SelectorButton.interactable = true;
        }

        public void ExternalInputPressed()
        {
            
        }
        
        private void SelectSlider()
        {
            SelectorButton.interactable = false;
            _selected = true;
            _slider.Select();
            Selector.enabled = false;
        }

        private void ApplySliderValue()
        {
            // Each AudioType value has its own case; the slider value goes to the matching
            // AudioManager setter.
            switch (AudioToHandle)
            {
                case AudioType.MUSIC:
                    _audioManager.UpdateMusicValue(_slider.value);
                    return;
                case AudioType.SFX:
                    _audioManager.UpdateSfxValue(_slider.value);
                    return;
            }
        }

        private void LoadPlayerSetup()
        {
            // Setting the value here raises onValueChanged only if it differs from the slider's
            // current value.
            switch (AudioToHandle)
            {
                case AudioType.MUSIC:
                    _slider.value = _audioManager.MusicVolume;
                    break;
                case AudioType.SFX:
                    _slider.value = _audioManager.SfxVolume;
                    break;
            }
        }
        
        public void SoundOnValueChanged()
        {
            AudioHelper.LaunchTheme("SFX_Change");
        }
    }
}
