// Stand-in for TextMesh Pro's TMP_InputField: a headless version for the game's scripts; the text is kept, shown in its
// text component and reported through onValueChanged / onEndEdit. Typing comes from StandIn.UserInterface.Type.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string _text = "";

        /// <summary>The text that shows what was typed.</summary>
        public TMP_Text textComponent { get; set; }

        /// <summary>Most characters kept; 0 for no limit.</summary>
        public int characterLimit { get; set; }

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        /// <summary>Cut to characterLimit; a change is shown and raises onValueChanged.</summary>
        public string text
        {
            get { return _text; }
            set
            {
                var limited = value ?? "";
                if (characterLimit > 0 && limited.Length > characterLimit)
                {
                    limited = limited.Substring(0, characterLimit);
                }

                if (limited == _text)
                {
                    return;
                }

                _text = limited;
                ShowText();
                onValueChanged.Invoke(_text);
            }
        }

        /// <summary>Adds typed characters at the end, then ends the edit as the on-screen keyboard's Done does.</summary>
        internal void TypeText(string typed)
        {
            text = _text + typed;
            onEndEdit.Invoke(_text);
        }

        private void OnEnable()
        {
            ShowText();
        }

        private void ShowText()
        {
            if (textComponent != null)
            {
                textComponent.text = _text;
            }
        }
    }
}
