/*
 * Loads the scene named in the Scene field as soon as this component wakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
	public class LoadNextScene : MonoBehaviour
	{
		public string Scene;

		private void Awake()
		{
			SceneManager.LoadScene(Scene);
		}
	}
}
