/*
 * Handles one theme-selector option. Selecting it scales CurrentBtn up with a short tween, plays
 * the hover sound and records the option in the MenuSelectionsManager; deselecting scales it back
 * down and disables the button. While the option is selected, Update reads confirm and directional
 * input each frame and hands the selection to the linked neighbour. For up and down, it falls back
 * to an option selector when no neighbour is linked.
 */
using System;
using core;
using core.utilities;
using DG.Tweening;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class HoverColor : MonoBehaviour
    {
        public GameObject CurrentBtn;
        public HoverColor ColorUp;
        public HoverColor ColorDown;
        public HoverColor ColorLeft;
        public HoverColor ColorRight;
        
        public UIOptionSelectorBase UpOptionSelector;
        public UIOptionSelectorBase DownOptionSelector;       
        public Audio_SFX.SoundEffect SoundEffect;
        public Button ThisButton;
        public bool StartSelected;

        private bool _imSelected;
        /// <summary>
        /// While this is true, input is ignored until a navigation release is seen, so a direction
        /// still held from reaching this option does not move the selection on at once.
        /// </summary>
        private bool _checkButtonRelease;
        private MenuSelectionsManager _selectionsManager;

        private void Awake()
        {
            EventDispatcher.OptionDeselectMouseEvent += PointerExit;
        }

        private void Start()
        {
            _selectionsManager = Finder.FindSelectionsManager();
        }

        private void OnEnable()
        {
            // Unselected options disable their button, so only the selected option responds to
            // clicks.
            if (!StartSelected)
            {
                _checkButtonRelease = false;
                ThisButton.enabled = false;
                _imSelected = false;
                return;
            }

            // PointerEnter turns on the release wait by default, and this line clears it so a
            // start-selected option reacts to input at once.
            PointerEnter();
            _checkButtonRelease = false;
        }

        private void OnDestroy()
        {
            EventDispatcher.OptionDeselectMouseEvent -= PointerExit;
        }
        
        private void Update()
        {
            CheckMenuInput();
        }
        
        private void CheckMenuInput()
        {
            if (!_imSelected)
            {
                return;
            }
            
            // The first release after selection ends the wait, and nothing else happens in that
            // frame.
            if (InputHandler.ProcessNavigationRelease() && _checkButtonRelease)
            {
                _checkButtonRelease = false;
                return;
            }

            if (_checkButtonRelease)
            {
                return;
            }

            // Confirm takes priority over any direction in the same frame. The remaining checks
            // run in the order up, down, right, left, and only the first match acts.
            if (InputHandler.Confirm())
            {
                PointerClick();
            }
            else if (InputHandler.ProcessInputAsUp())
            {
                if (ColorUp != null)
                {
                    SelectOption(() => { ColorUp.PointerEnter(); });
                    return;
                }

                // Up and down fall back to the option selector only when no HoverColor neighbour
                // is linked; left and right have no fallback.
                if (UpOptionSelector != null)
                {
                    SelectOption(UpOptionSelector.PointerEnter);
                }
            }
            else if (InputHandler.ProcessInputAsDown())
            {
                if (ColorDown != null)
                {
                    SelectOption(() => { ColorDown.PointerEnter(); });
                    return;
                }

                if (DownOptionSelector != null)
                {
                    SelectOption(DownOptionSelector.PointerEnter);
                }
            }
            else if (InputHandler.ProcessInputAsRight())
            {
                if (ColorRight != null)
                {
                    SelectOption(() => { ColorRight.PointerEnter(); });
                }
            }
            else if (InputHandler.ProcessInputAsLeft())
            {
                if (ColorLeft != null)
                {
                    SelectOption(() => { ColorLeft.PointerEnter();});
                }
            }
        }
        
        public void SelectOption(Action enableButton)
        {
            // The neighbour is entered before this option exits, so its PointerEnter has already
            // made it LastButtonSelected and the exit leaves IsMenuOptionSelected set.
            enableButton.Invoke();
            PointerExit();
        }

        public void PointerEnter(bool checkRelease = true)
        {
            if (_selectionsManager == null)
            {
                _selectionsManager = Finder.FindSelectionsManager();
            }

            _selectionsManager.DeselectCurrent();
            // Scales to 1.15 over 0.1 seconds, and PointerExit scales back to 1 over the same
            // time.
            CurrentBtn.transform.DOScale(1.15f, 0.1f);
            // Unlike GlowShower, this plays the hover sound on every entry, including the one
            // called from OnEnable.
            SoundEffect.PlayHoverSound();
            
            ThisButton.enabled = true;
            _checkButtonRelease = checkRelease;
            _imSelected = true;

            _selectionsManager.LastButtonSelected = gameObject;
            _selectionsManager.IsMenuOptionSelected = true;
        }

        public void PointerExit()
        {
            if (_selectionsManager == null)
            {
                _selectionsManager = Finder.FindSelectionsManager();
            }

            if (_selectionsManager.LastButtonSelected == gameObject)
            {
                _selectionsManager.IsMenuOptionSelected = false;
            }

            CurrentBtn.transform.DOScale(1f, 0.1f);
            ThisButton.enabled = false;
            _imSelected = false;
        }
        public void PointerClick()
        {
            ThisButton.onClick.Invoke();
        }
    }
}
