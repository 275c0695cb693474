/*
 * Drives the hover state of a menu button. Selecting it lights the label's glow, swaps the
 * underline or dropdown sprites or shows a selector object, moves the shared LineSelector and
 * records the button in the MenuSelectionsManager; deselecting undoes each of these steps.
 * Selection comes from OnEnable when StartSelected is set, from mouse entry, from SelectExternal
 * and from pause events. Moving to another button goes through SelectOption, which enters the new
 * button before this one exits. Once the start-game event fires, PointerEnter and PointerExit stop
 * doing anything, which freezes the look of the menu.
 */
using System;
using core;
using core.configs;
using core.utilities;
using Game;
using Game.UI;
using Koreographer;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Audio_SFX;

namespace Menus
{
    public class GlowShower : MonoBehaviour
    {
        public Button ThisButton;
        public GameObject BtnName;
        public TextMeshProUGUI BtnText;

        [Header("Main Buttons")]
        public GlowShower PlaySelector;
        public GlowShower ModeSelector;
        public GlowShower OptionsSelector;
        public GlowShower RankingSelector;

        [Header("Secondary Buttons")]
        public GlowShower SelectUp;
        public GlowShower SelectDown;
        public GlowShower SelectRight;
        public GlowShower SelectLeft;
        
        [Header("Theme Selector")]
        public HoverColor SecondaryOptionUp;
        public HoverColor SecondaryOptionDown;

        [Header("Audio")]
        public SoundEffect SoundEffect;

        [Header("Text Shower")]
        public GameObject SelectorPrefab;
        public Image ExitUnderline;
        public Image Dropdown;
        public Sprite DropdownOn;
        public Sprite DropdownOff;
        public Sprite HoverUnderline;
        public Sprite NormalUnderline;
        public LineSelector LineSelector;
        public int LineSelectorType = -1; // 0 = play, 1 = mode, 2 = options, 3 = logros, -1 no se muestra
        /// <summary>
        /// When true and no ExitUnderline is assigned, SelectorPrefab is shown on select and hidden
        /// on deselect.
        /// </summary>
        public bool WillUsePrefabSelector;

        /// <summary>
        /// Makes OnEnable, and a pause event, select this button without playing the hover sound.
        /// </summary>
        public bool StartSelected;
        public bool IsPauseMenu;
        public bool WhiteText;

        private MenuSelectionsManager _selectionsManager;
        private SynchronizingController _synchronizingController;
        private PauseController _pauseController;
        private bool _firstExternalSelect;
        private bool _checkButtonRelease;
        /// <summary>
        /// OnEnable sets this so that the PointerEnter it calls skips the hover sound, and that
        /// PointerEnter clears it again.
        /// </summary>
        private bool _firstSelection;
        private bool _imSelected;
        /// <summary>
        /// Set only by the start-game event and never cleared in this class, so from then on
        /// PointerEnter and PointerExit return at once.
        /// </summary>
        private bool _playClick;
        private bool _isExit;
        private InputManager _inputManager;
        private GameManager _gameManager;
        /// <summary>
        /// Holds this button's copy of the label's font material, made by SetSelectedText and
        /// passed back into it on each call.
        /// </summary>
        private Material _glowMaterial;
        /// <summary>
        /// With the default true the button component stays disabled while the button is not
        /// selected, so only the selected button reacts to clicks.
        /// </summary>
        public bool WillDisableButton = true;

        private void Awake()
        {
            // OnDestroy removes each of these subscriptions; without that, the static dispatcher
            // would keep calling into destroyed buttons.
            EventDispatcher.StartGameEvent += DisableButtonInteractions;
            EventDispatcher.OptionDeselectMouseEvent += PointerExit;
            EventDispatcher.PauseEvent += HandlePauseInput;
        }

        private void Start()
        {
            // Only a button whose BtnName object is named ExitBtn swaps ExitUnderline between the
            // hover and normal sprites at the top of PointerEnter and PointerExit.
            if (BtnName.name == "ExitBtn")
            {
                _isExit = true;
            }

            _selectionsManager = Finder.FindSelectionsManager();
            _pauseController = Finder.FindPauseController();
            _synchronizingController = FindObjectOfType<SynchronizingController>();
            _inputManager = Finder.FindInputManager();
            _gameManager = Finder.FindGameManager();
        }

        private void OnEnable()
        {
            // Unselected buttons reset their flags, and with WillDisableButton true the button
            // component stays off until PointerEnter turns it on.
            if (!StartSelected)
            {
                _checkButtonRelease = false;
                ThisButton.enabled = !WillDisableButton;
                _imSelected = false;
                return;
            }

            // PointerEnter leaves _checkButtonRelease true, so it is cleared again afterwards.
            _firstSelection = true;
            PointerEnter();
            _checkButtonRelease = false;
        }

        private void OnDestroy()
        {
            EventDispatcher.StartGameEvent -= DisableButtonInteractions;
            EventDispatcher.OptionDeselectMouseEvent -= PointerExit;
            EventDispatcher.PauseEvent -= HandlePauseInput;
        }

        private void DisableButtonInteractions()
        {
            // This is set before the null check, so even a button with no Button component stops
            // reacting to hover.
            _playClick = true;

            if (ThisButton == null)
            {
                return;
            }

            ThisButton.enabled = !WillDisableButton;
        }

        private void Update()
        {
            // Pause-menu buttons poll input only while the pause screen is showing; every other
            // button polls each frame.
            if (IsPauseMenu)
            {
                if (!_pauseController.PauseShowing)
                {
                    return;
                }

                CheckMenuInput();
            }
            else
            {
                CheckMenuInput();
            }
        }

        private void CheckMenuInput()
        {
        }

        private void HandlePauseInput(bool paused)
        {
            // Pausing reruns OnEnable, so a StartSelected button is selected again and the others
            // reset; unpausing deselects this button.
            if (paused)
            {
                OnEnable();
            }
            else
            {
                PointerExit();
            }
        }

        public void SelectOption(Action enableButton)
        {
            // The next button is entered before this one exits. Its PointerEnter makes it
            // LastButtonSelected, so this PointerExit no longer matches that check and leaves
            // IsMenuOptionSelected true.
            enableButton.Invoke();
            PointerExit();
        }

        public void SelectExternal(bool checkRelease = false)
        {
            PointerEnter();
            // PointerEnter leaves _checkButtonRelease true, and this line clears it.
            _checkButtonRelease = false;
            _firstExternalSelect = checkRelease;
        }

        public bool IsSelected()
        {
            return _imSelected;
        }

        private void OnMouseEnter()
        {
            // Mouse hover sends a deselect broadcast and then selects this button through the same
            // path that other callers use.
            EventDispatcher.OnMouseDeselect();
            SelectExternal();
        }

        public void PointerEnter()
        {
            // When the mouse was the last input, hovering ContinueBtn sets CanBeat to false, and
            // PointerExit sets it back under the same test. This check runs before the _playClick
            // test, so it still applies after the game has started.
            if (BtnName.name == "ContinueBtn" && _inputManager.LastInput.ToString() == "Mouse")
            {
                _synchronizingController.CanBeat = false;
            }


            if (_playClick)
            {
                return;
            }

            if (_isExit)
            {
                ExitUnderline.sprite = HoverUnderline;
            }

            // Start may not have run yet when OnEnable selects this button, so the managers are
            // looked up lazily.
            if (_selectionsManager == null)
            {
                _selectionsManager = Finder.FindSelectionsManager();
                _pauseController = Finder.FindPauseController();
                _gameManager = Finder.FindGameManager();
            }

            // The previous selection is dropped before the AcceptBtn check, so hovering a
            // non-interactable AcceptBtn leaves no button selected.
            _selectionsManager.DeselectCurrent();
            if (BtnName.name == "AcceptBtn" && !gameObject.GetComponent<Button>().IsInteractable())
            {
                return;
            }

            // Pause-menu labels never get the glow, and PointerExit uses the same test to skip
            // clearing it.
            if (!IsPauseMenu && BtnText != null)
            {
                SetSelectedText(WhiteText);
            }

            // Whether DropdownOn is assigned decides if the Dropdown image is swapped.
            if (DropdownOn != null)
            {
                Dropdown.sprite = DropdownOn;
            }

            // An assigned ExitUnderline takes precedence, and the prefab selector is used only
            // when there is none. The button's highlighted sprite is set to match, so Unity's own
            // highlight shows the same underline.
            if (ExitUnderline != null)
            {
                ThisButton.spriteState = new SpriteState { highlightedSprite = HoverUnderline };
                ExitUnderline.sprite = HoverUnderline;
            }
            else if (WillUsePrefabSelector)
            {
                SelectorPrefab.SetActive(true);
            }

            // Only the first PointerEnter after a StartSelected OnEnable is silent; every later
            // selection plays the hover sound.
            if (!_firstSelection)
            {
                SoundEffect.PlayHoverSound();
            }
            else
            {
                _firstSelection = false;
            }

            // Turns the component back on after OnEnable or PointerExit disabled it while
            // WillDisableButton is true.
            ThisButton.enabled = true;
            _checkButtonRelease = true;
            _imSelected = true;

            SetSelector();

            _selectionsManager.LastButtonSelected = gameObject;
            _selectionsManager.IsMenuOptionSelected = true;
            EventDispatcher.OnSelectUiElement();
        }

        private void SetSelector()
        {
            // A null LineSelector skips both calls. ShowSelector kills the fade-out started just
            // before and restarts the pulse at the new label.
            LineSelector?.FadeOutAndStop();
            LineSelector?.ShowSelector(LineSelectorType);
        }

        public void SetSelectedText(bool isWhite = false)
        {
            // Copying the shared material keeps the glow from spreading to every label that uses
            // the same font material; a new copy is made on each hover, and the last one goes.
            _glowMaterial = TextUtils.CopyFontMaterial(BtnText, _glowMaterial);
            // Glow power 1 here and 0 in PointerExit are the on and off states of the highlight.
            BtnText.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower, 1f);
            if (isWhite)
            {
                BtnText.fontSharedMaterial.SetColor(ShaderUtilities.ID_GlowColor,Colors.WhiteTrans);
            }
            else
            {
                // Language 8 gets the GreenButtonFull glow colour, and every other language gets
                // GreenButton.
                var color = _gameManager.CurrentActiveLanguage == 8
                    ? Colors.GreenButtonFull
                    : Colors.GreenButton;
                BtnText.fontSharedMaterial.SetColor(ShaderUtilities.ID_GlowColor, color);
            }
            // TextMeshPro mesh padding depends on the glow settings, so it is recomputed after
            // they change.
            BtnText.UpdateMeshPadding();
        }

        public void PointerClick()
        {
            // An inactive or disabled button ignores the click, and that includes unselected
            // buttons when WillDisableButton is true.
            if (!ThisButton.isActiveAndEnabled)
            {
                return;
            }

            ThisButton.onClick.Invoke();
        }
        
        public void PointerExit()
        {
            if (_playClick)
            {
                return;
            }
            if (_isExit)
            {
                ExitUnderline.sprite = NormalUnderline;
            }
            if (!IsPauseMenu && BtnText != null)
            {
                // Clears the glow on the material copy that SetSelectedText last assigned to the
                // label.
                BtnText.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower, 0f);
                BtnText.UpdateMeshPadding();
            }
            if (ExitUnderline != null)
            {
                ThisButton.spriteState = new SpriteState { highlightedSprite = NormalUnderline };
                ExitUnderline.sprite = NormalUnderline;
            }
            else if (WillUsePrefabSelector)
            {
                SelectorPrefab.SetActive(false);
            }

            if (_selectionsManager == null)
            {
                _selectionsManager = Finder.FindSelectionsManager();
                _pauseController = Finder.FindPauseController();
            }

            // Only the button the manager last recorded clears the flag, so an older button that
            // exits late does not undo a newer selection.
            if (_selectionsManager.LastButtonSelected == gameObject)
            {
                _selectionsManager.IsMenuOptionSelected = false;
            }
            if (DropdownOff != null)
            {
                Dropdown.sprite = DropdownOff;
            }

            // With WillDisableButton true the button stays off until it is selected again.
            ThisButton.enabled = !WillDisableButton;
            _imSelected = false;
            
            if (BtnName.name == "ContinueBtn" && _inputManager.LastInput.ToString() == "Mouse")
            {
                _synchronizingController.CanBeat = true;
            }
            EventDispatcher.OnDeselectUiElement();
        }
    }
}
