/*
 * On Awake, finds the scene's PauseController and wires the attached Button so a click closes the
 * pause container.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
	public class ResumeGame : MonoBehaviour
	{
		private static PauseController _pauseController;

		private void Awake()
		{
			_pauseController = FindObjectOfType<PauseController>();

			GetComponent<Button>().onClick.AddListener(ResumeGameState);
		}

		private static void ResumeGameState()
		{
			_pauseController.ClosePauseContainer();
		}
	}
}
