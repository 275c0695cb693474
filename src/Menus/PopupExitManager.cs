/*
 * Toggles the exit-game popup from the back input. Update polls Cancel or Close each frame unless
 * a fade is running, and CallPopup opens or closes the popup depending on _popupOpen. Opening
 * takes focus away from the exit button and is only allowed from the main menu or the username
 * screen. Closing waits one second for the close animation, then returns focus to the exit button,
 * or to the username selector when MainMenuVisible is false.
 */
using System.Collections;
using core;
using core.utilities;
using DG.Tweening;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class PopupExitManager : MonoBehaviour
    {
        #region Public variables

        public MainMenuShower       MainMenu;
        public GameObject           PopupExitGame;
        public Animator             PopupExitAnimator;
        public Image                BlackBgOptions;
        public UIOptionSelectorBase ExitButton;
        public UIOptionSelectorBase UsernameSelector;
        /// <summary>
        /// Set from outside, for example when the options window closes. It decides where focus
        /// goes after the popup closes.
        /// </summary>
        public bool                 MainMenuVisible;

        #endregion

        #region Private variables
        
        private bool                _popupOpen;
        /// <summary>
        /// Blocks back input while a fade runs, so a second press cannot toggle the popup
        /// mid-animation. On open it clears when the backdrop tween completes; on close it clears
        /// after the one-second wait.
        /// </summary>
        private bool                _popupAnimating;
        
        #endregion

        #region Monobehavior functions
        
        private void Update()
        {
            if(_popupAnimating) return;
            CheckBackAction(CallPopup);
        }

        private void CheckBackAction(System.Action BackAction)
        {
            if (InputHandler.LastInputUsed == InputHandler.LastController.Keyboard
                || InputHandler.LastInputUsed == InputHandler.LastController.Keyboard)
            {
                if (InputHandler.Cancel()) BackAction.Invoke();
            }
            else
            {
                if (InputHandler.Close()) BackAction.Invoke();
            }
        }
        #endregion
        #region Public functions

        public void CallPopup()
        {
            if (_popupOpen) CloseWindow();
            else OpenWindow();
        }
        
        public void OpenWindow()
        {
            // Clearing InMainMenu here is what lets CloseWindow's guard pass later.
            if (!MainMenu.InMainMenu && !MainMenu.IsInUsername()) return;
            _popupOpen = true;
            SetAnimatingFlag(true);
            MainMenu.InMainMenu = false;
            ExitButton.PointerExit();
            ExitButton.AmISelected = false;
            ExitButton.enabled     = false;
            PopupExitGame.SetActive(true);
            // Fades the backdrop to 0.64 alpha over 0.55 s, and input resumes only once that tween
            // completes.
            BlackBgOptions.DOFade(0.64f, .55f).OnComplete(()=>SetAnimatingFlag(false)); 
        }
        public void CloseWindow()
        {
            // Returns while the main menu is active, so a close only goes through after OpenWindow
            // or some other screen has cleared InMainMenu.
            if (MainMenu.InMainMenu) return;
            _popupOpen = false;
            SetAnimatingFlag(true);
            BlackBgOptions.DOFade(0f, .35f);
       
            PopupExitAnimator.Play("popupexit_close");
            StartCoroutine(FadeBackground());
        }
        
        

        #endregion
        #region Private functions

        
        private IEnumerator FadeBackground()
        {
            float startTime = Time.time;
            while (Time.time < startTime + 1f) yield return null;
            PopupExitGame.SetActive(false);
            SetAnimatingFlag(false);
            // MainMenuVisible false means the popup was opened from the username screen, so focus
            // goes back to the username selector.
            if (!MainMenuVisible)
            {
                UsernameSelector.enabled = true;
                UsernameSelector.SelectExternal();
            }
            else
            {
                ExitButton.enabled = true;
                ExitButton.SelectExternal();
                MainMenu.InMainMenu = true;
            }
        }

        private void SetAnimatingFlag(bool animating=false)
        {
            _popupAnimating = animating;
        }
        #endregion

        
    }
}
