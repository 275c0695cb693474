/*
 * Runs the language TMP_Dropdown both by pointer and through the game's InputHandler. A pointer
 * choice raises onValueChanged, which changes and applies the language at once. Keyboard or pad
 * use starts with ExternalInputPressed: it opens the list and lets Update read input, where up and
 * down step the value, confirm or back apply and close, and a list that collapses any other way is
 * applied too. _checkButtonRelease makes Update wait for the release of the press behind the last
 * action, so one press is not read twice.
 */
using core.utilities;
using core;
using Game;
using Game.UI;
using Rewired.Platforms.XboxOne;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus.Buttons
{
    public class LanguageValueChanged : MonoBehaviour
    {
        public UIOptionSelectorBase Selector;
        public Button SelectorButton;
        public OptionsManager OptionsManager;
        
        public GameObject SelectorGraphic;
        
        private PlayerSettingsController _playerSettingsController;
        private TMP_Dropdown _dropdownList;
        private bool _checkButtonRelease;
        private bool _detectInput;
    
        private void Awake()
        {
            _dropdownList = GetComponent<TMP_Dropdown>();
            // The new index passed in is ignored; MouseClick reads the dropdown's current value.
            _dropdownList.onValueChanged.AddListener(a =>
            {
                MouseClick();
            });
            _playerSettingsController = FindObjectOfType<PlayerSettingsController>();
        }

        private void LanguageValue(TMP_Dropdown change)
        {
            AudioHelper.LaunchTheme("Option_Click");
            _playerSettingsController.ChangeLanguage(change.value);
            _playerSettingsController.ApplySettings();
            _checkButtonRelease = true;
        }
        
        public void MouseClick()
        {
            LanguageValue(_dropdownList);
        }

        private void Update()
        {
            ManageInteractions();
            
            if (!_detectInput)
            {
                return;
            }
            
            // The first release after an action clears the gate and ends the frame; later frames
            // can then act.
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

            // Confirm and back both keep the highlighted language, apply it and close the list.
            if (InputHandler.Confirm() || InputHandler.Back())
            {
                LanguageValue(_dropdownList);
                _dropdownList.Hide();
                EnableUiControlsAgain();
                return;
            }
            if (InputHandler.ProcessInputAsDown())
            {
                ChangeSelectedValue(1);
                return;
            }

            if (InputHandler.ProcessInputAsUp())
            {
                ChangeSelectedValue(-1);
                return;
            }

            // Reached when the list collapsed with no confirm or back, for example by a pointer
            // click; the current value is still applied.
            if (!_dropdownList.IsExpanded)
            {
                LanguageValue(_dropdownList);
                EnableUiControlsAgain();
            }
        }
        
        private void ManageInteractions()
        {
            // Pointer input reaches the dropdown only while the selector graphic is shown.
            _dropdownList.interactable = SelectorGraphic.activeSelf;
        }
        
        private void ChangeSelectedValue(int increment)
        {
            // TMP_Dropdown clamps value to the option range, so stepping past either end does
            // nothing; a real change also raises onValueChanged, which applies the language at
            // every step.
            _dropdownList.value += increment;
            SelectValue(_dropdownList.value);
            _checkButtonRelease = true;
        }
        
        private void SelectValue(int value)
        {
            // Relies on the expanded list's active Toggles being in option order, so index value
            // highlights the matching item.
            _dropdownList.GetComponentsInChildren<Toggle>()[value].Select();
        }

        private void EnableUiControlsAgain()
        {
            // Does nothing unless the selector is still selected; _detectInput then stays true.
            if (!Selector.AmISelected)
            {
                return;
            }
            OptionsManager.DropdownOpen = false;
            _detectInput = false;
            Selector.enabled = true;
            Selector.AmISelected = true;
            _checkButtonRelease = false;
            SelectorButton.interactable = true;
        }

        public void ExternalInputPressed()
        {
            if (!Selector.AmISelected || !SelectorGraphic.activeSelf)
            {
                return;
            }
            ShowDropdown();
            _detectInput = true;
            // Set so the press that opened the list is not read by Update as a confirm.
            _checkButtonRelease = true;
        }

        private void ShowDropdown()
        {
            if (!SelectorGraphic.activeSelf)
            {
                return;
            }
            _checkButtonRelease = true;
            SelectorButton.interactable = false;    
            _dropdownList.Show();
            Selector.enabled = false;
            OptionsManager.DropdownOpen = true;
        }
    }
}
