/*
 * Lets a custom button apply or revert pending remaps in Rewired's ControlMapper by passing the
 * stored ButtonInfo to OnButtonActivated. It then returns focus to the back button and turns off
 * the apply and reset state. It also switches whether its Image catches raycasts whenever the
 * remap-block event fires.
 */
using core;
using core.configs;
using core.utilities;
using Rewired;
using Rewired.Components;
using Rewired.Config;
using Rewired.Data.Mapping;
using Rewired.UI;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class HandleControlsMappingChanges : MonoBehaviour
    {
        public UIOptionSelectorBase BackButton;
        public UIOptionSelectorBase Selector;
        public Menus.ControlsMapper MapperClass;
        public Image RaycastDetection;
        public Button ThisButton;
        public bool IsReset;

        private ControlMapper _controlsMapper;
        private ControlsMapperReference _controlsMapperReference;

        private void Awake()
        {
            ThisButton.onClick.AddListener(SetChanges);
            _controlsMapper = Finder.FindControlMapper();
            _controlsMapperReference = Finder.FindControlMapperReference();
            // The handler is subscribed here and removed in OnDestroy, so the static dispatcher
            // does not keep calling a destroyed component.
            EventDispatcher.RemapBlockInputEvent += InputLockState;
        }

        private void OnDestroy()
        {
            EventDispatcher.RemapBlockInputEvent -= InputLockState;
        }

        private void InputLockState(bool state)
        {
            RaycastDetection.raycastTarget = state;
        }

        public void SetChanges()
        {
            if (IsReset)
            {
                _controlsMapper.OnButtonActivated(_controlsMapperReference.RevertButtonAction);
            }
            else
            {
                _controlsMapper.OnButtonActivated(_controlsMapperReference.ApplyButtonAction);
            }

            // Hover is cleared before the back button is selected, so the selector does not stay
            // highlighted.
            Selector.PointerExit();
            BackButton.SelectExternal();
            MapperClass.SwitchApplyAndResetState(false);
        }
    }
}
