/*
 * Shows the ranking selector area only while the last input is not the keyboard, and selects its
 * button once each time the area becomes active.
 */
using core.utilities;
using Game;
using Game.UI;
using UnityEngine;

namespace Code.Scripts.Game.UI
{
    public class RankingButtonSelectorDetectMouse : MonoBehaviour
    {
        public GameObject RankingSelectorArea;
        public UIOptionSelectorBase RankingSelectorButton;
        
        private bool _selectedOnce;
        private InputManager _inputManager;
        private global::Menus.MenuSelectionsManager _selectionsManager;

        private void Awake()
        {
            _inputManager = Finder.FindInputManager();
            _selectionsManager = Finder.FindSelectionsManager();
        }

        private void Update()
        {
            RankingSelectorArea.SetActive(_inputManager.LastInput != core.InputHandler.LastController.Keyboard);
 
            // While the area is hidden, a selected button is released and the once-flag is
            // cleared, so the next activation selects the button again.
            if (!RankingSelectorArea.activeSelf)
            {
                if (RankingSelectorButton.AmISelected)
                {
                    RankingSelectorButton.PointerExit();
                }
                _selectedOnce = false;
                return;
            }
            if(_selectedOnce) return;
            
            // If the button is already selected, nothing is deselected, but the flag is still set.
            if (!RankingSelectorButton.AmISelected)
            { 
                _selectionsManager.DeselectCurrent();
                RankingSelectorButton.SelectExternal();
            } 
            _selectedOnce = true;
        }
    }
}
