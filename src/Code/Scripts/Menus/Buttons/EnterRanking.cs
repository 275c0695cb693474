/*
 * Opens the ranking scene after a connection check. GoToRanking raises a flag, shows the loading
 * screen and asks the save manager for a connection popup, and the connection or no-connection
 * event then finishes the attempt. On success a guest is logged out instead. A registered player
 * gets a chart index stored in PlayerPrefs and the Ranking scene loaded. On failure an error popup
 * is shown.
 */
using core.utilities;
using Game;
using Game.UI;
using Menus;
using Player;
using UnityEngine;

namespace Code.Scripts.Menus.Buttons
{
    public class EnterRanking : MonoBehaviour
    {
        public PopupManager PopupNotificationManager;
        private PlayerSaveManager _playerSaveManager;
        private PlayerManager _playerManager;
        private GameManager _gameManager;
        private ObjectReference _objectReference;
        private LogoutUser _logoutUser;
        private LoadScene _loadScene;
        private bool _tryingRanking;

        private void Start()
        {
            core.EventDispatcher.ConnectionEvent += ConnectionAccepted;
            core.EventDispatcher.NoConnectionEvent += ConnectionDeclined;
            _playerSaveManager = FindObjectOfType<PlayerSaveManager>();
            _playerManager = FindObjectOfType<PlayerManager>();
            _gameManager = FindObjectOfType<GameManager>();
            _objectReference = FindObjectOfType<ObjectReference>();
            _logoutUser = GetComponent<LogoutUser>();
            _loadScene = FindObjectOfType<LoadScene>();
        }

        private void OnDestroy()
        {
            core.EventDispatcher.ConnectionEvent -= ConnectionAccepted;
            core.EventDispatcher.NoConnectionEvent -= ConnectionDeclined;
        }

        public void GoToRanking()
        {
            _tryingRanking = true;
            ShowLoading();
            _playerSaveManager.GetConnectionPopup();
        }

        private void ConnectionAccepted()
        {
            // Both handlers return early unless GoToRanking set the flag, so connection events
            // raised at other times leave this button alone.
            if (!_tryingRanking) return;
            HideLoading();
            if (_playerManager.IsGuest) _logoutUser.LogoutGuest();
            else
            {
                SetChart();
                _loadScene.LoadNewScene("Ranking");
            }
            _tryingRanking = false;
        }

        private void ConnectionDeclined()
        {
            if (!_tryingRanking) return;
            HideLoading();
            _tryingRanking = false;
            PopupNotificationManager.ShowPopup(core.configs.Popups.Texts.ErrNoConnection, false, false);
        }

        private void ShowLoading()
        {
            _objectReference.LoadingCanvas.SetActive(true);
            _objectReference.LoadingServerManager.ShowLoading();
        }

        private void HideLoading()
        {
            _objectReference.LoadingServerManager.HideLoading();
        }
        
        /// <summary>
        /// Stores the chart the ranking opens on. From the main menu it is 1. On the sonar scene in
        /// Default mode it is LevelOn plus one, with a result of 13 lowered to 12 (LevelOn 5 gives
        /// 6, LevelOn 12 gives 12). In any other mode it is 0. Other scenes leave GoToChart
        /// unchanged.
        /// </summary>
        private void SetChart()
        {
            if (_gameManager.OnScene == "MainMenu")
            {
                PlayerPrefs.SetInt("GoToChart", 1);
            }
            else if(_gameManager.OnScene == "SonarScene")
            {
                if (_gameManager.GetModePlaying() == "Default")
                {
                    var level = PlayerPrefs.GetInt("LevelOn") + 1;
                    if (level == 13) level = 12;
                    PlayerPrefs.SetInt("GoToChart", level);
                }
                else
                {
                    PlayerPrefs.SetInt("GoToChart", 0);
                }
            }
        }
    }
}
