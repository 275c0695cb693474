/*
 * Starts plus mode once per instance. It unlocks the NotEnough achievement if PlayerPrefs has not
 * recorded it yet, switches the game manager to plus mode, disables input and sets LevelOn to 0.
 * It then fades into the game if the play button's grandparent object is active.
 */
using core;
using core.utilities;
using Game;
using Menus.Buttons;
using UnityEngine;

namespace Code.Scripts.Menus.Buttons
{
    public class PlayModePlus : MonoBehaviour
    {
        public PlayGame PlayGame;
        private GameManager _gameManager;
        private bool _gameplusLaunched;

        private void Start()
        {
            _gameManager = FindObjectOfType<GameManager>();
        }

        public void StartModePlus()
        {
            // The flag is never cleared, so later calls on this object do nothing.
            if (_gameplusLaunched) return;
            if (PlayerPrefs.GetInt("NotEnough") == 0)
            {
                AchievementsManager.UnlockAchievement("NotEnough");
                PlayerPrefs.SetInt("NotEnough", 1);
                AchievementsManager.AddNewAchievementCompleted();
            }
            _gameplusLaunched = true;
            _gameManager.SetModePlus();
            InputHandler.SetInputState(false);
            PlayerPrefs.SetInt("LevelOn", 0); // Se fuerza el nivel 1 siempre
            if (PlayGame.transform.parent.parent.gameObject.activeSelf)
            {
                PlayGame.FadeOutAndStartGame(false);
            }
        }
    }
}
