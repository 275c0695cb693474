/*
 * Hooks the Button on this object so each click calls PlayerSettingsController.ApplySettings; the
 * controller is found once in Awake by searching the scene.
 */
using core;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menus.Buttons
{
    public class ApplyOptionsChanges : MonoBehaviour
    {
        private PlayerSettingsController _playerSettingsController;

        private void Awake()
        {
            _playerSettingsController = FindObjectOfType<PlayerSettingsController>();
            GetComponent<Button>().onClick.AddListener(ApplyChanges);
        }

        private void ApplyChanges()
        {
            _playerSettingsController.ApplySettings();
        }
    }
}
