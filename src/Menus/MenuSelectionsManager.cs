/*
 * Keeps track of the menu item that last held selection and redraws its highlight when navigation
 * input arrives. While an item is recorded and IsMenuOptionSelected is false, Update polls the
 * input handler each frame and any direction press passes the item to ManageLastMenuSelection.
 * DeselectCurrent removes the highlight instead. On scene exit the record is cleared and a null
 * selection is broadcast, so nothing keeps pointing at objects from the old scene.
 */
using Game.UI;
using UnityEngine;

namespace Menus
{
    public class MenuSelectionsManager : MonoBehaviour
    {
        #region Public variables

        /// <summary>
        /// The item to re-highlight on navigation input. Callers must set it before calling
        /// ManageLastMenuSelection, which reads it without a null check; Update and DeselectCurrent
        /// return early when it is null.
        /// </summary>
        public GameObject  LastButtonSelected;
        /// <summary>
        /// While true, Update ignores all input and leaves the current highlight as it is.
        /// </summary>
        public bool        IsMenuOptionSelected;

        #endregion

        #region Monobehavior functions

        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable means the scene exit handler only
        /// runs while this component is active.
        /// </summary>
        private void OnEnable()
        {
            core.EventDispatcher.SceneExitEvent += OnSceneExit;
        }

        private void OnDisable()
        {
            core.EventDispatcher.SceneExitEvent -= OnSceneExit;
        }

        /// <summary>
        /// Deselect current menu item 
        /// </summary>
        public void DeselectCurrent()
        {
            if (LastButtonSelected == null) return;
            // An option selector takes priority: if one is present, only its PointerExit runs and
            // any HoverColor on the same object is left untouched.
            var optionSelector = LastButtonSelected.GetComponent<UIOptionSelectorBase>();
            if (optionSelector != null)
            {
                optionSelector.PointerExit();
                return;
            }
            var hoverColor = LastButtonSelected.GetComponent<HoverColor>();
            if (hoverColor != null)
            {
                hoverColor.PointerExit();
            }

        }

        private void Update()
        {
            if (LastButtonSelected == null || IsMenuOptionSelected) return;
            // In the SynchronizeSound scene the two beat actions also count as navigation. The
            // early return stops CheckBasicUiInputs from handling the same frame a second time.
            if (core.ScenesHandler.GetCurrentScene().name == "SynchronizeSound")
            {
                if (core.InputHandler.ProcessInputAsUp() ||
                    core.InputHandler.ProcessInputAsDown() ||
                    core.InputHandler.ProcessInputAsRight() ||
                    core.InputHandler.ProcessInputAsLeft()||
                    core.InputHandler.ProcessInputAsKillBeatA()||
                    core.InputHandler.ProcessInputAsKillBeatDouble())
                {
                    ManageLastMenuSelection();
                    return;
                }

            }
            CheckBasicUiInputs();
        }

        private void CheckBasicUiInputs()
        {
            if (core.InputHandler.ProcessInputAsUp() ||
                core.InputHandler.ProcessInputAsDown() ||
                core.InputHandler.ProcessInputAsRight() ||
                core.InputHandler.ProcessInputAsLeft())
            {
                ManageLastMenuSelection();
            }
        }

        private void OnSceneExit()
        {
            // The null broadcast goes out before the fields are cleared, so listeners drop their
            // selection too. Resetting IsMenuOptionSelected lets the next scene start with input
            // handling active.
            core.EventDispatcher.OnButtonSelected(null);
            LastButtonSelected = null;
            IsMenuOptionSelected = false;
        }
        #endregion
        #region Public functions

        /// <summary>
        /// Check if the current menu item is an option selector or a simple button, and manage his selection.
        /// </summary>
        public void ManageLastMenuSelection()
        {
            // Uses the same priority as DeselectCurrent: an option selector gets SelectExternal,
            // and a plain button gets PointerEnter(false).
            var optionSelector = LastButtonSelected.GetComponent<UIOptionSelectorBase>();
            if (optionSelector != null)
            {
                optionSelector.SelectExternal();
                return;
            }
            var hoverColor = LastButtonSelected.GetComponent<HoverColor>();
            if (hoverColor != null)
            {
                hoverColor.PointerEnter(false);
            }
        }

        #endregion


    }
}
