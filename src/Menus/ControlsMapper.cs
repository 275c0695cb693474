/*
 * Drives the controls-remapping panel's device feedback and its Apply/Reset buttons. While the
 * panel is shown and no key or button is being polled, each frame reads the input manager's last
 * input to decide whether keyboard/mouse or a pad is being mapped. It then cross-fades the two
 * dark overlays and device icons to match and swaps the pad icon for the detected controller
 * family. One pending-changes flag, set by SwitchApplyAndResetState, decides whether the remap
 * input-lock event may re-enable Apply and Reset.
 */
using Audio_SFX;
using core;
using core.configs;
using core.utilities;
using TMPro;
using Game;
using Game.UI;
using Homebrew;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Menus
{
    public class ControlsMapper : MonoBehaviour
    {
        [Foldout("Input flags", true)]
        public bool MappingKeyboard = true;
        /// <summary>
        /// While true, Update skips detection, overlay fades and pad-icon updates, so mode and
        /// visuals stay frozen until it is cleared.
        /// </summary>
        public bool PollingForKeyOrButton;

        public string ApplyEnabledSound = "Accept_Button";
        public string ApplyDisabledSound = "Cancel_Action";

        [Foldout("Apply action", true)]
        public UIOptionSelectorBase ApplyButton;
        public TextMeshProUGUI ApplyText;
        public Image ApplyImage;
        public Image ApplyGuideL;
        public Image ApplyGuideR;
        public Button ApplyBtnComponent;
        public SoundEffect ApplyBtnSound;
        public UIOptionSelectorBase ResetButton;
        public UIOptionSelectorBase BackButtonSelector;
        public UIOptionSelectorBase ConfirmButtonSelector;

        [Foldout("Mapper control detection", true)]
        public GameObject ControlsMapperPanel;
        public Image KeyboardDarkOverlay;
        public Image ControllerDarkOverlay;
        public Image BackRaycastDetection;

        [Foldout("Platform icons", true)]
        public Image PCIcon;
        public Image PadIcon;
        public Sprite EmptyIcon;
        public Sprite XboxSprite;
        public Sprite SonySprite;
        public Sprite SteamSprite;
        public Sprite SwitchSprite;

        /// <summary>
        /// Last controller family the pad icon was set for. It only updates in pad mode, so going
        /// to keyboard and back to the same pad neither reassigns the sprite nor raises the event.
        /// </summary>
        private InputHandler.LastController _lastController;
        private InputManager _inputManager;
        /// <summary>
        /// InputLockState reads this so an input unlock cannot enable Apply or Reset when nothing
        /// is pending.
        /// </summary>
        private bool _hasPendingChanges;
        private bool _lerping;

        private void Awake()
        {
            _inputManager = Finder.FindInputManager();
            EventDispatcher.RemapBlockInputEvent += InputLockState;
        }

        private void Start()
        {
            // Rewired's default mapper rejects axes, keyboard keys combined with modifiers, and a
            // modifier key on its own as the primary key.
            Rewired.InputMapper.Default.options.allowAxes = false;
            Rewired.InputMapper.Default.options.allowKeyboardKeysWithModifiers = false;
            Rewired.InputMapper.Default.options.allowKeyboardModifierKeyAsPrimary = false;
        }

        private void OnDestroy()
        {
            EventDispatcher.RemapBlockInputEvent -= InputLockState;
        }

        /// <summary>
        /// The lock flag goes straight to the back-area raycast target. It reaches Apply and Reset
        /// only while changes are pending; otherwise both stay disabled whatever the flag.
        /// </summary>
        private void InputLockState(bool state)
        {
            BackRaycastDetection.raycastTarget = state;
            // Only enable when there's changes pending
            ApplyButton.enabled = _hasPendingChanges ? state : false;
            ResetButton.enabled = _hasPendingChanges ? state : false;
        }

        private void Update()
        {
            if (!ControlsMapperPanel.activeSelf || PollingForKeyOrButton)
            {
                return;
            }

            // Runs first because the overlay and pad-icon steps both read the MappingKeyboard it
            // writes.
            CheckKeyboard();
            HandleDarkOverlays();
            UpdatePadIconRealtime();
        }

        private void CheckKeyboard()
        {
            MappingKeyboard = _inputManager.LastInput == InputHandler.LastController.Keyboard || _inputManager.LastInput == InputHandler.LastController.Mouse;
        }

        private void HandleDarkOverlays()
        {
            // A running cross-fade counts as finished once either overlay's alpha reads exactly 0.
            // Until then no new fade is started.
            if (_lerping)
            {
                if (KeyboardDarkOverlay.color.a == 0 || ControllerDarkOverlay.color.a == 0)
                {
                    _lerping = false;
                }
                return;
            }

            if (MappingKeyboard)
            {
                // This fires only while the keyboard overlay is still visible, so it runs once per
                // switch. Tweens on all four images are killed first so a half-finished opposite
                // fade cannot run against this one.
                if (KeyboardDarkOverlay.color.a > 0)
                {
                    PCIcon.DOKill();
                    PadIcon.DOKill();
                    KeyboardDarkOverlay.DOKill();
                    ControllerDarkOverlay.DOKill();
                    PCIcon.DOFade(0.75f, 0.2f);
                    PadIcon.DOFade(0, 0.2f);
                    KeyboardDarkOverlay.DOFade(0, 0.25f);
                    ControllerDarkOverlay.DOFade(0.5f, 0.25f);
                    _lerping = true;
                }
            }
            else
            {
                if (ControllerDarkOverlay.color.a > 0)
                {
                    PCIcon.DOKill();
                    PadIcon.DOKill();
                    KeyboardDarkOverlay.DOKill();
                    ControllerDarkOverlay.DOKill();
                    KeyboardDarkOverlay.DOFade(0.5f, 0.25f);
                    ControllerDarkOverlay.DOFade(0, 0.25f);
                    PadIcon.DOFade(0.75f, 0.2f);
                    PCIcon.DOFade(0f, 0.2f);
                    _lerping = true;
                }
            }
        }

        private void UpdatePadIconRealtime()
        {
            if (MappingKeyboard)
            {
                return;
            }

            // Sprite assignment and the controller-changed event happen only when the last input
            // changes, not every frame.
            if (_lastController != _inputManager.LastInput)
            {
                _lastController = _inputManager.LastInput;
                switch (_lastController)
                {
                    case InputHandler.LastController.Sony:
                        PadIcon.sprite = SonySprite;
                        break;
                    case InputHandler.LastController.Steam:
                        PadIcon.sprite = SteamSprite;
                        break;
                    case InputHandler.LastController.Switch:
                        PadIcon.sprite = SwitchSprite;
                        break;
                    default:
                        PadIcon.sprite = XboxSprite;
                        break;
                }

                EventDispatcher.OnControllerChanged();
            }
        }

        /// <summary>
        /// Records whether bindings are pending and restyles Apply: click sound, raycasting,
        /// interactability, and white versus black text and guides. Navigation is also rewired so
        /// Confirm-up, Back-right and Reset-down reach Apply only when it is usable; otherwise
        /// Confirm and Back lead to Reset, and Reset leads to Confirm.
        /// </summary>
        public void SwitchApplyAndResetState(bool state)
        {
            _hasPendingChanges = state;
            ApplyButton.enabled = state;
            ApplyBtnSound.EffectToLaunchOnClick = state ? ApplyEnabledSound : ApplyDisabledSound;
            ApplyImage.raycastTarget = state;
            ApplyBtnComponent.interactable = state;
            ApplyGuideL.color = state ? Colors.White : Colors.Black;
            ApplyGuideR.color = state ? Colors.White : Colors.Black;
            ApplyText.color = state ? Colors.White : Colors.Black;
            ConfirmButtonSelector.SelectUp = state ? ApplyButton : ResetButton;
            BackButtonSelector.SelectRight = state ? ApplyButton : ResetButton;
            ResetButton.SelectDown = state ? ApplyButton : ConfirmButtonSelector;
        }
    }
}
