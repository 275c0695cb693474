// Stand-in for Unity's UnityEngine.UI selectables (Selectable, ColorBlock, SpriteState, Button, Toggle, Slider,
// Scrollbar): a headless version for the game's scripts; selection, clicks, values and their events work, nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color disabledColor { get; set; }
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
        IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField]
        private bool _interactable = true;

        public ColorBlock colors { get; set; }

        public SpriteState spriteState { get; set; }

        /// <summary>Turning it off drops the event system's selection when this object holds it.</summary>
        public bool interactable
        {
            get { return _interactable; }
            set
            {
                if (_interactable == value)
                {
                    return;
                }

                _interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }

        public virtual bool IsInteractable()
        {
            // Only the flag counts here; Unity's Selectable also gives false when an enclosing
            // CanvasGroup blocks interaction.
            return _interactable;
        }

        /// <summary>Makes this object the event system's selection (OnDeselect to the old one, OnSelect here).</summary>
        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }

            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Any button selects here, while Unity's Selectable ignores presses that are not the
            // left button.
            if (IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
        }

        /// <summary>
        /// These pointer and selection handlers do nothing in this stub. Unity's track press, hover
        /// and selection state for visual transitions.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Press();
            }
        }

        private void Press()
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>A change raises onValueChanged.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }

                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Flip();
            }
        }

        private void Flip()
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float _value;

        /// <summary>
        /// Changing minValue or maxValue does not re-clamp value here, unlike Unity's Slider.
        /// </summary>
        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>Clamped to minValue..maxValue; a change raises onValueChanged.</summary>
        public virtual float value
        {
            get { return _value; }
            set
            {
                var clamped = Mathf.Clamp(value, minValue, maxValue);
                if (_value == clamped)
                {
                    return;
                }

                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField]
        private float _value;

        /// <summary>The handle position, 0 to 1.</summary>
        public float value
        {
            get { return _value; }
            // No onValueChanged is raised in this stub; Unity's Scrollbar raises it when the
            // clamped value changes.
            set { _value = Mathf.Clamp01(value); }
        }
    }
}
