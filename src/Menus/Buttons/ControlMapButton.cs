/*
 * Mirrors one action from a Rewired ControlMapper panel on a custom button. At Awake it finds that
 * action's Rewired input fields under the keyboard and controller roots, copies their labels,
 * looks up a glyph and caches the result as the reset baseline. A click opens the Rewired mapper
 * and starts listening on the right field. Shared EventDispatcher events then return the captured
 * label, lock and unlock pointer input, reset or refresh glyphs, and let other buttons give up a
 * glyph the new binding took. A half-second coroutine keeps a new capture from starting straight
 * after the last one.
 */
using System.Collections;
using System.Collections.Generic;
using core.utilities;
using core;
using Game.UI;
using Rewired.UI.ControlMapper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus.Buttons
{
    public class ControlMapButton : MonoBehaviour
    {
        public UIOptionSelectorBase ButtonSelector;
        public OptionsManager OptionsManager;
        public ControlsMapper ControlsMapper;
        
        public RectTransform AnyButtonText;
        public RectTransform AnyKeyText;

        public TextMeshProUGUI KButtonText;
        public TextMeshProUGUI CButtonText;

        public Button ThisButton;
        public Image RaycastDetection;

        public Image KeySprite;
        public Image ButtonSprite;

        /// <summary>
        /// Indexes the action's row under both the keyboard root and the controller root, so both
        /// roots must list actions in the same order.
        /// </summary>
        public int ActionId;
        
        private Rewired.InputMapper _inputMapper;
        private Rewired.UI.ControlMapper.ControlMapper _controlsMapper;
        private ControlsMapperReference _controlsMapperReference;
        
        private InputFieldInfo _mapperButtonInfoKeyboard;
        private InputFieldInfo _mapperButtonInfoController;
        
        private Transform _keyboardActionsRoot;

        private Transform _controllerActionsRoot;

        private Text _mapperKeyText;
        private Text _mapperButtonText;
        private Sprite _initialKeySprite;
        private Sprite _initialButtonSprite;

        private string _initialKeyValue;
        private string _initialButtonValue;

        /// <summary>
        /// True only between RemapAction and the captured input; every button gets the remap
        /// events, and this flag picks out the one that started the capture.
        /// </summary>
        private bool _inputPolling;
        
        public bool AvailableForController = true;
        
        /// <summary>
        /// Set false when a capture starts and true again 0.5 s after it ends, by OnEnable, or at
        /// the end of AssignButtonMapActions, so clicks in between are ignored.
        /// </summary>
        private bool _allowPolling = true;

        private void Awake()
        {
            // The mapper and its reference are fetched first because AssignButtonMapActions reads
            // the Rewired hierarchy through the reference.
            _controlsMapper = Finder.FindControlMapper();
            _controlsMapperReference = Finder.FindControlMapperReference();
            AssignButtonMapActions();
        }

        private void CacheInitialSprites()
        {
            _initialKeySprite = KeySprite.sprite;
            _initialButtonSprite  = ButtonSprite.sprite;
            _initialKeyValue = KButtonText.text;
            _initialButtonValue = CButtonText.text;
        }

        private void AssignButtonMapActions()
        {
            ThisButton.onClick.AddListener(RemapAction);
            // Assumes InputTypesRoot has its keyboard actions as child 1 and controller actions as
            // child 2, and that each action row holds its InputFieldInfo on its first child.
            _keyboardActionsRoot = _controlsMapperReference.InputTypesRoot.GetChild(1);
            _controllerActionsRoot = _controlsMapperReference.InputTypesRoot.GetChild(2);
            _mapperButtonInfoKeyboard = _keyboardActionsRoot.GetChild(ActionId).GetChild(0).GetComponent<InputFieldInfo>();
            _mapperButtonInfoController = _controllerActionsRoot.GetChild(ActionId).GetChild(0).GetComponent<InputFieldInfo>();
            _mapperKeyText = _mapperButtonInfoKeyboard.GetComponentInChildren<Text>();
            _mapperButtonText = _mapperButtonInfoController.GetComponentInChildren<Text>();
            // The labels are copied from the Rewired fields, and the glyph set from them, before
            // CacheInitialSprites, so a reset restores the binding shown at startup.
            CButtonText.text = _mapperButtonText.text;
            KButtonText.text = _mapperKeyText.text;

            // Only the glyph for the mode active at Awake is looked up; the other sprite keeps its
            // inspector value, and that is what gets cached.
            if (ControlsMapper.MappingKeyboard)
            {
                KeySprite.sprite = _controlsMapperReference.GetKeyboardGlyph(RenameGlyphNameIfSpecialKey(KButtonText.text.ToLower()));
                // A failed lookup leaves a null sprite; the error names the lowercased label
                // before renaming, e.g. "keypad 5" even though "5" was searched.
                if (KeySprite.sprite == null)
                {
                    Debug.LogError("'" + KButtonText.text.ToLower() + "' key not found in list.");
                }
            }
            else
            {
                ButtonSprite.sprite = _controlsMapperReference.GetControllerGlyph(RenameGlyphNameIfSpecialKey(CButtonText.text.ToLower()));
                if (ButtonSprite.sprite == null)
                {
                    Debug.LogError("'" + CButtonText.text.ToLower() + "' button not found in list.");
                }
            }

            CacheInitialSprites();
            // Sets _allowPolling explicitly so a setup run always ends with clicks accepted.
            _allowPolling = true;
        }
        
        private void InputLockState(bool state)
        {
            // Follows the state carried by RemapBlockInputEvent: true from the moment a capture
            // starts, false once an input is taken or a duplicate is resolved.
            RaycastDetection.raycastTarget = state;
        }

        private void OnEnable()
        {
            // A post-remap cooldown cut short when the panel closed is over once it opens again.
            _allowPolling = true;
            // These events are shared by every ControlMapButton, so each handler checks
            // _inputPolling or the mapping mode to decide whether it concerns this button.
            EventDispatcher.KeyRemappedEvent += KeyboardInputMappedByUser;
            EventDispatcher.CheckRemapDuplicateEvent += SwapIfDuplicate;
            EventDispatcher.ButtonRemappedEvent += ControllerInputMappedByUser;
            EventDispatcher.ControllerChangedOnRemapEvent += UpdateControllerGlyphs;
            EventDispatcher.RemapBlockInputEvent += InputLockState;
            EventDispatcher.RemapResetEvent += ResetValues;
        }

        /// <summary>
        /// Unsubscribing here keeps disabled or destroyed buttons from being called by the shared
        /// events.
        /// </summary>
        private void OnDisable()
        {
            EventDispatcher.KeyRemappedEvent -= KeyboardInputMappedByUser;
            EventDispatcher.CheckRemapDuplicateEvent -= SwapIfDuplicate;
            EventDispatcher.ButtonRemappedEvent -= ControllerInputMappedByUser;
            EventDispatcher.ControllerChangedOnRemapEvent -= UpdateControllerGlyphs;
            EventDispatcher.RemapBlockInputEvent -= InputLockState;
            EventDispatcher.RemapResetEvent -= ResetValues;
        }

        private void KeyboardInputMappedByUser(string label)
        {
            // Every button receives the captured label; only the one that started the capture goes
            // on.
            if (!_inputPolling)
            {
                return;
            }
            var oldSprite = KeySprite.sprite;
            KButtonText.text = label;
            // The glyph is found from the new label through RenameGlyphNameIfSpecialKey; for
            // example "Keypad Enter" becomes "keypad enter", then "return".
            KeySprite.sprite = _controlsMapperReference.GetKeyboardGlyph(RenameGlyphNameIfSpecialKey(label.ToLower()));
            if (KeySprite.sprite == null)
            {
                Debug.LogError("'" + label + "' key not found in list.");
            }
            ControlsMapper.SwitchApplyAndResetState(true);
            // Raised while _inputPolling is still true so SwapIfDuplicate skips this button and
            // only the others compare their glyph to the new one.
            EventDispatcher.OnCheckRemapDuplicates(KeySprite.sprite, oldSprite);
            ControlsMapper.PollingForKeyOrButton = false;
            _inputPolling = false;
            HideListenerTextTag();
            OptionsManager.SetMappingFlag(false);
            EventDispatcher.OnRemapInputBlocked(false);
            // Starts the 0.5 s cooldown before _allowPolling returns to true; a coroutine stops if
            // the object is disabled, which OnEnable covers.
            StartCoroutine(WaitAndAllowRemapping());
        }

        /// <summary>
        /// Same sequence as KeyboardInputMappedByUser, applied to the controller label and glyph.
        /// </summary>
        private void ControllerInputMappedByUser(string label)
        {
            if (!_inputPolling)
            {
                return;
            }
            var oldSprite = ButtonSprite.sprite;
            CButtonText.text = label;
            ButtonSprite.sprite = _controlsMapperReference.GetControllerGlyph(RenameGlyphNameIfSpecialKey(label.ToLower()));
            if (ButtonSprite.sprite == null)
            {
                Debug.LogError("'" + label + "' button not found in list.");
            }
            ControlsMapper.SwitchApplyAndResetState(true);
            EventDispatcher.OnCheckRemapDuplicates(ButtonSprite.sprite, oldSprite);
            ControlsMapper.PollingForKeyOrButton = false;
            _inputPolling = false;
            HideListenerTextTag();
            OptionsManager.SetMappingFlag(false);
            EventDispatcher.OnRemapInputBlocked(false);
            StartCoroutine(WaitAndAllowRemapping());
        }

        /// <summary>
        /// Restores the labels and sprites cached by CacheInitialSprites, or the controller values
        /// last refreshed by UpdateControllerGlyphs.
        /// </summary>
        private void ResetValues()
        {
            CButtonText.text = _initialButtonValue;
            KButtonText.text = _initialKeyValue;
            KeySprite.sprite = _initialKeySprite;
            ButtonSprite.sprite = _initialButtonSprite;
        }

        /// <summary>
        /// Reads the Rewired controller field's current text rather than CButtonText, then makes
        /// the new glyph the reset baseline for controller bindings.
        /// </summary>
        private void UpdateControllerGlyphs()
        {
            ButtonSprite.sprite = _controlsMapperReference.GetControllerGlyph(RenameGlyphNameIfSpecialKey(_mapperButtonText.text.ToLower()));
            _initialButtonSprite = ButtonSprite.sprite;
            _initialButtonValue = CButtonText.text;
        }

        /// <summary>
        /// Runs on every button except the one that captured: if its sprite in the current mode
        /// equals the newly bound glyph, it takes the remapping button's previous glyph, so two
        /// actions don't show the same binding.
        /// </summary>
        private void SwapIfDuplicate(Sprite spriteToCheck, Sprite oldSprite)
        {
            if (_inputPolling)
            {
                return;
            }

            // In keyboard mode only KeySprite is compared; in controller mode spriteMatch is
            // recomputed against ButtonSprite.
            var spriteMatch = KeySprite.sprite == spriteToCheck;
            if (ControlsMapper.MappingKeyboard)
            {
                KeySprite.sprite = spriteMatch ? oldSprite : KeySprite.sprite;
            }
            else
            {
                spriteMatch = ButtonSprite.sprite == spriteToCheck;
                ButtonSprite.sprite = spriteMatch ? oldSprite : ButtonSprite.sprite;
            }

            // Each listening button repeats the unblock and polling reset, so the end state is the
            // same however many buttons respond.
            EventDispatcher.OnRemapInputBlocked(false);
            // Passes true to SwitchApplyAndResetState only on buttons whose glyph did not match.
            if (!spriteMatch) ControlsMapper.SwitchApplyAndResetState(true);
            ControlsMapper.PollingForKeyOrButton = false;
            StartCoroutine(WaitAndAllowRemapping());
            _inputPolling = false;
        }

        private void RemapAction()
        {
            // Ignored during the cooldown, while a capture is already running (the flag is false
            // then), or in controller mode for actions marked as not available for controllers.
            if (!_allowPolling || (!ControlsMapper.MappingKeyboard && !AvailableForController)) 
            {
                return;
            }
            
            // Raised before the mapper field is activated so every button sets its
            // RaycastDetection image to catch raycasts for the whole capture.
            EventDispatcher.OnRemapInputBlocked(true);

            // The Rewired mapper window has to be open before a field in it is activated.
            CheckRewiredMapperActive();
            
            ControlsMapper.PollingForKeyOrButton = true;
            
            if (ControlsMapper.MappingKeyboard)
            {
                // Rewired listens on the keyboard or controller field for this action, chosen by
                // the current mapping mode.
                _controlsMapper.OnInputFieldActivated(_mapperButtonInfoKeyboard);
            }
            else
            {
                _controlsMapper.OnInputFieldActivated(_mapperButtonInfoController);
            }
            _inputPolling = true;
            
            ShowListenerTextTag();
            OptionsManager.SetMappingFlag(true);
            // Cleared only after the capture is set up; it returns to true once the coroutine
            // finishes.
            _allowPolling = false;
        }

        private void ShowListenerTextTag()
        {
            // The option selector is deselected and disabled so menu navigation does not move
            // while an input is being captured.
            ButtonSelector.AmISelected = false;
            ButtonSelector.enabled = false;

            if (ControlsMapper.MappingKeyboard)
            {
                ShowKeyboardText();
                return;
            }

            ShowControllerText();
        }

        private void HideListenerTextTag()
        {
            ButtonSelector.enabled = true;
            // Re-enables the selector and hands focus back to this button once the capture ends.
            ButtonSelector.SelectExternal();
            
            if (ControlsMapper.MappingKeyboard)
            {
                HideKeyboardText();
                return;
            }

            HideControllerText();
        }

        private void ShowKeyboardText()
        {
            // The "press any" prompt is moved under the label and centred on it; label and glyph
            // are hidden while it shows.
            AnyKeyText.SetParent(KButtonText.rectTransform);
            AnyKeyText.localPosition = Vector3.zero;
                
            AnyKeyText.gameObject.SetActive(true);     
            KButtonText.enabled = false;
            KeySprite.enabled = false;
        }

        private void ShowControllerText()
        {
            AnyButtonText.SetParent(CButtonText.rectTransform);
            AnyButtonText.localPosition = Vector3.zero;
                
            AnyButtonText.gameObject.SetActive(true);     
            ButtonSprite.enabled = false;
            CButtonText.enabled = false;
        }

        private void HideKeyboardText()
        {
            AnyKeyText.gameObject.SetActive(false);     
            KButtonText.enabled = true;
            KeySprite.enabled = true;
        }

        private void HideControllerText()
        {
            AnyButtonText.gameObject.SetActive(false);     
            ButtonSprite.enabled = true;
            CButtonText.enabled = true;
        }
        
        private void CheckRewiredMapperActive()
        {
            if (!_controlsMapperReference.MapperClass.isOpen)
            {
                _controlsMapperReference.MapperClass.Open();
            }
        }
        
        /// <summary>
        /// Time.time is scaled time, so the half-second wait lengthens or shortens with
        /// Time.timeScale.
        /// </summary>
        private IEnumerator WaitAndAllowRemapping()
        {
            var startTime = Time.time; 
            while(Time.time < startTime + 0.5f) 
            {
                yield return null; 
            }

            _allowPolling = true;
        }
        
        /// <summary>
        /// Turns a lowercased Rewired label into a name for the glyph lookup: keypad digits map to
        /// plain digits, both axes of a stick to one stick glyph, numbered buttons to face,
        /// shoulder and menu names. For example "right stick y" gives "right stick" and "button 2"
        /// gives "a".
        /// </summary>
        private string RenameGlyphNameIfSpecialKey(string buttonName)
        {
            string output = "";
            switch (buttonName)
            {
                case "keypad 0":
                    output = "0";
                    break;
                case "keypad 1":
                    output = "1";
                    break;
                case "keypad 2":
                    output = "2";
                    break;
                case "keypad 3":
                    output = "3";
                    break;
                case "keypad 4":
                    output = "4";
                    break;
                case "keypad 5":
                    output = "5";
                    break;
                case "keypad 6":
                    output = "6";
                    break;
                case "keypad 7":
                    output = "7";
                    break;
                case "keypad 8":
                    output = "8";
                    break; 
                case "keypad 9":
                    output = "9";
                    break;
                case "keypad enter":
                    output = "return";
                    break;
                case "keypad *":
                    output = "asterisk";
                    break;
                case "keypad /":
                case "/":
                    output = "slash";
                    break;
                case "\\":
                    output = "backslash";
                    break;
                case "left stick x":
                case "left stick y":
                    output = "left stick";
                    break;
                case "right stick x":
                case "right stick y":
                    output = "right stick";
                    break;
                case "button 0":
                    output = "y";
                    break;
                case "button 1":
                    output = "b";
                    break;
                case "button 2":
                    output = "a";
                    break;
                case "button 3":
                    output = "x";
                    break;
                case "button 4":
                    output = "l2";
                    break;
                case "button 5":
                    output = "r2";
                    break;
                case "button 6":
                    output = "l1";
                    break;
                case "button 7":
                    output = "r1";
                    break;
                case "button 8":
                case "menu":
                    output = "start";
                    break;
                case "button 9":
                case "view":
                    output = "back";
                    break;
                case "button 10":
                    output = "left stick button";
                    break;
                case "button 11":
                    output = "right stick button";
                    break;
                case "L1":
                    output = "l1";
                    break;
                case "R1":
                    output = "r1";
                    break;
                case "=":
                    output = "keypad +";
                    break;
                // Any label not listed is used unchanged, so most keys are expected to match glyph
                // names as they are.
                default :
                    output = buttonName;
                    break;
            }
            return output;
        }
    }
}
