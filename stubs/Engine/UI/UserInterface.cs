// Stand-in for the player's finger and keyboard on the game's UI: the host's `click NAME` and `type TEXT` commands,
// delivered the way Unity's touch input module and input fields deliver them.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace StandIn
{
    /// <summary>
    /// Pointer clicks on UI objects by name, drags and text typed into input fields, for the input script.
    /// </summary>
    public static class UserInterface
    {
        /// <summary>
        /// The active object of that name (the last one in hierarchy order) that a click lands on; null, with a log
        /// line, if none is active.
        /// </summary>
        public static GameObject Find(string objectName)
        {
            var target = Engine.AllObjects.LastOrDefault(o => o.name == objectName && o.activeInHierarchy);
            Debug.Log(target == null ? "click: no active object " + objectName : "click " + objectName);
            return target;
        }

        /// <summary>The screen point of the object's position, where a finger touches it.</summary>
        public static Vector2 ScreenPoint(GameObject target)
        {
            var camera = Camera.main;
            return camera == null
                ? new Vector2(Screen.width / 2f, Screen.height / 2f)
                : (Vector2)camera.WorldToScreenPoint(target.transform.position);
        }

        /// <summary>
        /// The input module's step in each frame, before the game's scripts update as the event system does: a first
        /// finger that goes down on an object presses it (pointer enter and down), and as it lifts the object gets
        /// pointer up, the click and pointer exit, each reaching the handler components as Unity's input module sends
        /// them.
        /// </summary>
        internal static void ProcessTouch()
        {
            var touch = Input.touchCount > 0 ? Input.GetTouch(0) : default;
            if (touch.On == null || (touch.phase != TouchPhase.Began && touch.phase != TouchPhase.Ended))
            {
                return;
            }

            var target = touch.On;
            var system = EventSystem.current;
            var pointer = new PointerEventData(system)
            {
                button = PointerEventData.InputButton.Left,
                position = target.transform.position
            };
            if (touch.phase == TouchPhase.Began)
            {
                // A press elsewhere than on the selection clears it; a Selectable pressed selects itself.
                if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
                {
                    system.SetSelectedGameObject(null, pointer);
                }

                ExecuteOnChain(target, pointer, ExecuteEvents.pointerEnterHandler);
                ExecuteEvents.ExecuteHierarchy(target, pointer, ExecuteEvents.pointerDownHandler);
                return;
            }

            var pressed = ExecuteEvents.GetEventHandler<IPointerDownHandler>(target)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            ExecuteEvents.Execute(pressed, pointer, ExecuteEvents.pointerUpHandler);
            if (pressed != null && pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
            {
                ExecuteEvents.Execute(pressed, pointer, ExecuteEvents.pointerClickHandler);
            }

            ExecuteOnChain(target, pointer, ExecuteEvents.pointerExitHandler);
        }

        /// <summary>
        /// A finger dragged across the screen: begin drag and end drag reach the drag handler on top (the last active
        /// one in hierarchy order), as the input module sends them.
        /// </summary>
        public static void Drag(Vector2 from, Vector2 to)
        {
            var target = Engine.AllObjects.LastOrDefault(o => o.activeInHierarchy
                && ExecuteEvents.GetEventHandler<IBeginDragHandler>(o) == o);
            if (target == null)
            {
                return;
            }

            var system = EventSystem.current;
            ExecuteEvents.Execute(target, new PointerEventData(system) { position = from }, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(target, new PointerEventData(system) { position = to }, ExecuteEvents.endDragHandler);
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
