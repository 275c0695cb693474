/*
 * Loads the player's current skin texture from `Resources` and sets it as the main texture of a
 * shared material. The path comes from `PlayerManager.Skin`; for example, a skin of 3 gives
 * "FX/Skins/skin_3". If no texture exists at that path, `Resources.Load` returns null and the
 * material is given no texture.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using core;
using core.utilities;
using core.configs;
using Player;

namespace Game
{
    #pragma warning disable 0649
    public class SkinsHandler : MonoBehaviourBase
    {
        public Material SkinMaterial;

        private PlayerManager _playerManager;

        private Texture _currentSkin;

        private void Awake()
        {
            GetPlayerManager();
        }

        private void GetPlayerManager()
        {
            _playerManager = Finder.FindPlayerManager();
        }

        /// <summary>
        /// Looks up `PlayerManager` again when it was not found in `Awake`, so this can be called
        /// before or after that lookup succeeds.
        /// </summary>
        public void LoadCurrentSkin()
        {
            if (_playerManager == null)
            {
                GetPlayerManager();
            }
            string skin = "skin_" + _playerManager.Skin;
            string path = "FX/Skins/" + skin;
            _currentSkin = Resources.Load<Texture>(path);
            ApplyCurrentSkin();
        }

        private void ApplyCurrentSkin()
        {
            SkinMaterial.SetTexture("_MainTex", _currentSkin);
        }
    }
    #pragma warning restore 0649
    
}
