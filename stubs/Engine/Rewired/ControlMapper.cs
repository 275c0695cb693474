// Stand-in for Rewired's ControlMapper (the project's copy, with public OnButtonActivated / OnInputFieldActivated),
// ButtonInfo and InputFieldInfo: remaps player 0's keyboard bindings and applies, reverts or resets them.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rewired.UI.ControlMapper
{
    /// <summary>A mapper button; identifier "Apply" saves the bindings, "Revert" reloads the saved ones,
    /// "RestoreDefaults" brings back (and saves) the defaults.</summary>
    public class ButtonInfo : UIBehaviour
    {
        public string identifier;
    }

    /// <summary>A binding field of the mapper: the action and controller it edits; its child Text shows the bound key.</summary>
    public class InputFieldInfo : UIBehaviour
    {
        public int actionId { get; set; }

        public ControllerType controllerType { get; set; } = ControllerType.Keyboard;
    }

    public class ControlMapper : MonoBehaviour
    {
        private InputFieldInfo _pollingField;

        public bool isOpen { get; private set; }

        /// <summary>Raised when a field got its new key: the field and the key's element name.</summary>
        public event Action<InputFieldInfo, string> InputAssignedEvent;

        /// <summary>Raised after "Revert" or "RestoreDefaults" replaced the bindings.</summary>
        public event Action MapsRestoredEvent;

        private static Player CurrentPlayer => ReInput.players.GetPlayer(0);

        private void Awake() => RefreshLabels();

        private void OnDestroy() => StopPolling();

        public void Open()
        {
            isOpen = true;
            RefreshLabels();
        }

        /// <summary>Starts listening for the next key, which becomes the field's binding (no pads here: keyboard fields only).</summary>
        public void OnInputFieldActivated(InputFieldInfo fieldInfo)
        {
            if (fieldInfo.controllerType != ControllerType.Keyboard)
            {
                return;
            }
            StopPolling();
            _pollingField = fieldInfo;
            ControllerMap map = CurrentPlayer.KeyboardMap;
            InputMapper.Default.InputMappedEvent += OnInputMapped;
            InputMapper.Default.Start(new InputMapper.Context
            {
                actionId = fieldInfo.actionId,
                controllerMap = map,
                actionElementMapToReplace = map.FirstWithAction(fieldInfo.actionId)
            });
        }

        public void OnButtonActivated(ButtonInfo buttonInfo)
        {
            Player player = CurrentPlayer;
            switch (buttonInfo.identifier)
            {
                case "Apply":
                    player.SaveKeyboardMap();
                    return;
                case "Revert":
                    StopPolling();
                    player.LoadKeyboardMap();
                    break;
                case "RestoreDefaults":
                    StopPolling();
                    player.RestoreDefaultKeyboardMap();
                    player.SaveKeyboardMap();
                    break;
                default:
                    return;
            }
            RefreshLabels();
            MapsRestoredEvent?.Invoke();
        }

        private void OnInputMapped(InputMapper.InputMappedEventData data)
        {
            InputFieldInfo field = _pollingField;
            StopPolling();
            RefreshLabels();
            SetLabel(field);
            InputAssignedEvent?.Invoke(field, data.actionElementMap.elementIdentifierName);
        }

        private void StopPolling()
        {
            if (_pollingField == null)
            {
                return;
            }
            _pollingField = null;
            InputMapper.Default.InputMappedEvent -= OnInputMapped;
            InputMapper.Default.Stop();
        }

        private void RefreshLabels()
        {
            foreach (InputFieldInfo field in GetComponentsInChildren<InputFieldInfo>(true))
            {
                SetLabel(field);
            }
        }

        private static void SetLabel(InputFieldInfo field)
        {
            Text label = field.GetComponentInChildren<Text>(true);
            if (label != null)
            {
                label.text = field.controllerType == ControllerType.Keyboard
                    ? CurrentPlayer.KeyboardMap.FirstWithAction(field.actionId)?.elementIdentifierName ?? ""
                    : "";
            }
        }
    }
}
