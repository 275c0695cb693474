/*
 * Quits the application when this object's button is clicked, unless a game-start event has
 * arrived. Before quitting it saves the headphone-notice setting as 0 and calls
 * DualShockLightManager.TurnOffDS4.
 */
using core;
using core.configs;
using core.utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class ExitGame : MonoBehaviour
    {
        private bool _isActive = true;

        private void Awake()
        {
            EventDispatcher.StartGameEvent += DisableQuitting;
            GetComponent<Button>().onClick.AddListener(QuitApplication);
        }

        private void OnDestroy()
        {
            EventDispatcher.StartGameEvent -= DisableQuitting;
        }

        private void DisableQuitting()
        {
            _isActive = false;
        }

        public void QuitApplication()
        {
            if (!_isActive)
            {
                return;
            }
            Settings.SavePlayHeadphoneNotice(0);
            DualShockLightManager.TurnOffDS4();
            Application.Quit();
        }
    }
}
