/*
 * Each click of ThisButton flips _open and sets DebugPanel to match; _open starts false, so the
 * first click always shows the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Menus.Buttons
{
    public class HandleDebugMenu : MonoBehaviour
    {
        public Button ThisButton;
        public GameObject DebugPanel;

        private bool _open;
    
        private void Awake()
        {
            ThisButton.onClick.AddListener(OpenCloseDebug);
        }

        private void OpenCloseDebug()
        {
            _open = !_open;
            DebugPanel.SetActive(_open);
        }
    }
}
