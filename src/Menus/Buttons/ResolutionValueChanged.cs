/*
 * Runs the resolution TMP_Dropdown both by pointer and through the game's InputHandler. Any value
 * change, whether clicked or stepped, goes through MouseClick, which passes the chosen option's
 * text to OptionsManager.SetResponsivenessBox and ScaleManager.CurrentResolution, then applies
 * settings. ExternalInputPressed opens the list and lets Update read input: up and down step,
 * confirm or back apply and close, and a list that collapses any other way is applied too.
 * _checkButtonRelease holds Update until the press behind the last action is released.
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
    public class ResolutionValueChanged : MonoBehaviour
    {
        public UIOptionSelectorBase Selector;
        public Button SelectorButton;
        public OptionsManager OptionsManager;
        public ScaleManager ScaleManager;

        public GameObject SelectorGraphic;
        
        private PlayerSettingsController _playerSettingsController;
        private TMP_Dropdown _dropdownList;
        private bool _checkButtonRelease;
        private bool _detectInput;
    
        private void Awake()
        {
            _playerSettingsController = FindObjectOfType<PlayerSettingsController>();
            _dropdownList = GetComponent<TMP_Dropdown>();
            // The listener ignores the new index and MouseClick reads it from the dropdown
            // instead.
            _dropdownList.onValueChanged.AddListener(a =>
            {
                MouseClick(_dropdownList);
            });
        }

        /// <summary>
        /// Only plays the click sound and applies settings; the resolution text is stored
        /// beforehand by MouseClick.
        /// </summary>
        private void ResolutionValueApplied(TMP_Dropdown change)
        {
            AudioHelper.LaunchTheme("Option_Click");
            _playerSettingsController.ApplySettings();
            _checkButtonRelease = true;
        }
        
        public void MouseClick(TMP_Dropdown change)
        {
            var value = change.value;
            // The option text is the resolution label; an index outside the options list would
            // throw here.
            OptionsManager.SetResponsivenessBox(true, _dropdownList.options[value].text);
            ScaleManager.CurrentResolution = _dropdownList.options[value].text;
            ResolutionValueApplied(_dropdownList);
        }

        private void Update()
        {
            ManageInteractions();
            
            if (!_detectInput)
            {
                return;
            }
            
            // The first release after an action clears the gate and ends the frame.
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

            if (InputHandler.Confirm() || InputHandler.Back())
            {
                // Confirm applies settings again; the resolution itself was already stored when
                // the value changed.
                ResolutionValueApplied(_dropdownList);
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

            // Reached when the list collapsed with no confirm or back; settings are still applied.
            if (!_dropdownList.IsExpanded)
            {
                ResolutionValueApplied(_dropdownList);
                EnableUiControlsAgain();
            }
        }
        
        private void ManageInteractions()
        {
            _dropdownList.interactable = SelectorGraphic.activeSelf;
        }
        
        private void ChangeSelectedValue(int increment)
        {
            // TMP_Dropdown clamps the index, so at index 0 a step of -1 leaves it at 0 and raises
            // no change; any real change goes through MouseClick.
            _dropdownList.value += increment;
            SelectValue(_dropdownList.value);
            _checkButtonRelease = true;
        }
        
        private void SelectValue(int value)
        {
            // Relies on the expanded list's active Toggles being in option order.
            _dropdownList.GetComponentsInChildren<Toggle>()[value].Select();
        }

        public void EnableUiControlsAgain()
        {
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
            // Set before opening so the opening press is not read as a confirm.
            _checkButtonRelease = true;
            ShowDropdown();
            _detectInput = true;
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
