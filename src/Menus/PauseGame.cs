/*
 * A pointer press on this element opens the pause container through a PauseController located in
 * Start and kept in a static field.
 */
using Game;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Menus
{
    public class PauseGame : MonoBehaviour, IPointerDownHandler
    {
        private static PauseController  _pauseController;

        private void Start()
        {
            _pauseController     = FindObjectOfType<PauseController>();

        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _pauseController.OpenPauseContainer();
        }
    }
}
