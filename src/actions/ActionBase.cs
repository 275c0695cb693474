/*
 * Subclasses get click handling: Awake adds a Button through AddComponent and subscribes
 * OnClickAction to its onClick event.
 */
using core;
using UnityEngine;
using UnityEngine.UI;

namespace actions
{
    public abstract class ActionBase : MonoBehaviourBase
    {
        private Button _buttonPressed;
        
        //The element to highlight when the element is pressed
        internal string HighlightedButton;
        
        private void Awake()
        {
            _buttonPressed = this.AddComponent<Button>();
            _buttonPressed.onClick.AddListener(OnClickAction);
        }

        /// <summary>
        /// The base version ignores clicks; subclasses override it.
        /// </summary>
        protected virtual void OnClickAction(){}
    }
}
