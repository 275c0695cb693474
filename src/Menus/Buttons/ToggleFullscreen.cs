/*
 * Switches fullscreen through PlayerSettingsController, on a pointer click or on external input
 * while the option selector is selected, applies it at once and writes the new state back to the
 * Toggle. Update keeps the Toggle interactable only while SelectorGraphic is shown.
 */
using core.utilities;
using core;
using Game;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menus.Buttons
{
    public class ToggleFullscreen : MonoBehaviour
    {
        public UIOptionSelectorBase Selector;
        public GameObject SelectorGraphic;
        
        private PlayerSettingsController _playerSettingsController;
        private Toggle _thisToggle;
        private bool _fullscreen;

        private void Awake()
        {
            _playerSettingsController = FindObjectOfType<PlayerSettingsController>();
            _thisToggle = GetComponent<Toggle>();
        }

        /// <summary>
        /// The sound plays and settings apply before the Toggle and _fullscreen are set to the new
        /// state.
        /// </summary>
        private void FullscreenChanged(bool change)
        {
            AudioHelper.LaunchTheme("Option_Click");
            _playerSettingsController.ClickFullscreen(change);
            _playerSettingsController.ApplySettings();
            _thisToggle.isOn = change;
            _fullscreen = change;
        }

        public void MouseClick()
        {
            // The new state is the opposite of the Toggle's current isOn.
            FullscreenChanged(!_thisToggle.isOn);
        }

        private void Update()
        {
            ManageInteractions();
        }
        
        private void ManageInteractions()
        {
            _thisToggle.interactable = SelectorGraphic.activeSelf;
        }

        public void ExternalInputPressed()
        {
            ToggleAction();
        }
        
        private void ToggleAction()
        {
            // External input does nothing unless this option is the selected one.
            if (!Selector.AmISelected)
            {
                return;
            }
            FullscreenChanged(!_thisToggle.isOn);
        }
    }
}
