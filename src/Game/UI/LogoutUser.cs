/*
 * Logs the player out from the menu. Start finds the save manager, player manager and menu shower.
 * Logout then deletes the save and temporary save files, while LogoutGuest keeps them. Both paths
 * restart save managing and return to the username page.
 */
using Player;
using UnityEngine;
using Game.UI;
using core;
using System.IO;
using Plugins.core;

namespace Game.UI
{
    public class LogoutUser : MonoBehaviour
    {
        private PlayerSaveManager _playerSaveManager;
        private Menus.MainMenuShower _mainMenuShower;
        private PlayerManager _playerManager;

        private void Start()
        {
            _playerSaveManager = FindObjectOfType<PlayerSaveManager>();
            _playerManager = FindObjectOfType<PlayerManager>();
            _mainMenuShower = FindObjectOfType<Menus.MainMenuShower>();
        }

        //Deletes the local player data, hides the menu and shows the username page
        public void Logout()
        {
            //delete local data
            var persistencePath = PlatformPath.GetPersistentPath();
            var filePath = Path.Combine(persistencePath, core.configs.Saves.SAVEDATA_FILE);
            var tempFilePath = Path.Combine(persistencePath, core.configs.Saves.SAVEDATA_TEMP_FILE);
            // Both files are deleted before StartSaveManaging runs.
            ES3.DeleteFile(filePath);
            ES3.DeleteFile(tempFilePath);
            _playerSaveManager.StartSaveManaging();

            _mainMenuShower.HideMenuShowUsername();
        }

        //Restarts save managing without deleting the local save files
        public void LogoutGuest()
        {
            _playerSaveManager.StartSaveManaging();

            // Clearing UsernameSet is the only extra state change on the guest path, which deletes
            // no files.
            _playerManager.UsernameSet = false;
            _mainMenuShower.HideMenuShowUsername();
        }
    }
}
