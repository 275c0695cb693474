// Stand-in for TextMesh Pro's TMP_Dropdown: a headless version for the game's scripts; options, the clamped value and
// its event, the caption, and an open list of item toggles ("Item i: text") built from the template as the real one does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string _text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                _text = text;
            }

            public string text
            {
                get { return _text; }
                set { _text = value; }
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private int _value;

        private GameObject _list;

        /// <summary>The inactive list copied on Show; its first Toggle is the item copied per option. Built plainly when not set.</summary>
        public RectTransform template { get; set; }

        /// <summary>Shows the chosen option's text.</summary>
        public TMP_Text captionText { get; set; }

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public bool IsExpanded
        {
            get { return _list != null; }
        }

        /// <summary>Clamped to the options; any set other than the current value raises onValueChanged.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || options.Count == 0)
                {
                    return;
                }

                _value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = options.Count > 0 ? options[Mathf.Clamp(_value, 0, options.Count - 1)].text : "";
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options)
            {
                this.options.Add(new OptionData(option));
            }

            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            _value = 0;
            RefreshShownValue();
        }

        /// <summary>Opens the list: a copy of the template named "Dropdown List" with a toggle per option, the current one on.</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || _list != null)
            {
                return;
            }

            if (template == null)
            {
                template = PlainTemplate();
            }

            _list = Instantiate(template.gameObject, transform);
            _list.name = "Dropdown List";
            _list.SetActive(true);
            var item = _list.GetComponentInChildren<Toggle>(true);
            for (var i = 0; i < options.Count; i++)
            {
                var copy = Instantiate(item.gameObject, item.transform.parent);
                copy.name = "Item " + i + ": " + options[i].text;
                copy.SetActive(true);
                var label = copy.GetComponentInChildren<TMP_Text>();
                if (label != null)
                {
                    label.text = options[i].text;
                }

                var toggle = copy.GetComponent<Toggle>();
                toggle.isOn = i == _value;
                var index = i;
                toggle.onValueChanged.AddListener(on => ChooseItem(index));
            }

            item.gameObject.SetActive(false);
        }

        public void Hide()
        {
            if (_list != null)
            {
                Destroy(_list);
                _list = null;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Show();
        }

        private void ChooseItem(int index)
        {
            value = index;
            Hide();
        }

        /// <summary>An inactive "Template" child holding one "Item" toggle with an "Item Label" text.</summary>
        private RectTransform PlainTemplate()
        {
            var list = new GameObject("Template", typeof(RectTransform));
            list.SetActive(false);
            list.transform.SetParent(transform, false);
            var item = new GameObject("Item", typeof(RectTransform));
            item.transform.SetParent(list.transform, false);
            item.AddComponent<Toggle>();
            var label = new GameObject("Item Label", typeof(RectTransform));
            label.transform.SetParent(item.transform, false);
            label.AddComponent<TextMeshProUGUI>();
            return (RectTransform)list.transform;
        }
    }
}
