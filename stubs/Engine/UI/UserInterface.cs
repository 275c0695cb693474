// Stand-in for the player's finger and keyboard on the game's UI: the host's `click NAME` and `type TEXT` commands,
// delivered the way Unity's touch input module and input fields deliver them.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace StandIn
{
    /// <summary>
    /// Pointer clicks on UI objects by name and text typed into input fields, for the input script and tests.
    /// </summary>
    public static class UserInterface
    {
        /// <summary>
        /// Clicks the active object of that name (the last one in hierarchy order): pointer enter, down, up, click
        /// and exit, each reaching the handler components as Unity's input module sends them. False if none is active.
        /// </summary>
        public static bool Click(string objectName)
        {
            var target = Engine.AllObjects.LastOrDefault(o => o.name == objectName && o.activeInHierarchy);
            if (target == null)
            {
                Debug.Log("click: no active object " + objectName);
                return false;
            }

            Debug.Log("click " + objectName);
            var system = EventSystem.current;
            var pointer = new PointerEventData(system)
            {
                button = PointerEventData.InputButton.Left,
                position = target.transform.position
            };

            // A press elsewhere than on the selection clears it; a Selectable pressed selects itself.
            if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
            {
                system.SetSelectedGameObject(null, pointer);
            }

            ExecuteOnChain(target, pointer, ExecuteEvents.pointerEnterHandler);
            var pressed = ExecuteEvents.ExecuteHierarchy(target, pointer, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            ExecuteEvents.Execute(pressed, pointer, ExecuteEvents.pointerUpHandler);
            if (pressed != null && pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
            {
                ExecuteEvents.Execute(pressed, pointer, ExecuteEvents.pointerClickHandler);
            }

            ExecuteOnChain(target, pointer, ExecuteEvents.pointerExitHandler);
            return true;
        }

        /// <summary>
        /// Types the text at the end of the selected input field's text (or of the only active one when none is
        /// selected), raising its onValueChanged, then ends the edit (onEndEdit). False if there is no such field.
        /// </summary>
        public static bool Type(string text)
        {
            var system = EventSystem.current;
            var selected = system == null || system.currentSelectedGameObject == null
                ? null
                : system.currentSelectedGameObject.GetComponent<TMP_InputField>();
            var field = selected != null && Accepts(selected) ? selected : null;
            if (field == null)
            {
                var fields = Engine.AllObjects.Where(o => o.activeInHierarchy)
                    .SelectMany(o => o.GetComponents<TMP_InputField>()).Where(Accepts).ToList();
                field = fields.Count == 1 ? fields[0] : null;
            }

            if (field == null)
            {
                Debug.Log("type: no input field");
                return false;
            }

            Debug.Log("type " + field.name);
            field.TypeText(text);
            return true;
        }

        private static bool Accepts(TMP_InputField field)
        {
            return field.isActiveAndEnabled && field.IsInteractable();
        }

        /// <summary>Sends the event to the object and to each of its parents, as entering or leaving all of them.</summary>
        private static void ExecuteOnChain<T>(GameObject target, BaseEventData data, ExecuteEvents.EventFunction<T> function)
            where T : IEventSystemHandler
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, function);
            }
        }
    }
}
