/*
 * Fades the Plus image and text to full opacity over 1.5 s when the game's mode is "Plus". In any
 * other mode, they are left as they are.
 */
using DG.Tweening;
using Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class PlusInfo : MonoBehaviour
    {
        public Image PlusImage;

        public TextMeshProUGUI PlusText;

        private GameManager _gameManager;

        private void Start()
        {
            _gameManager = FindObjectOfType<GameManager>();
            if (_gameManager.GetModePlaying() != "Plus") return;
            PlusImage.DOFade(1, 1.5f);
            PlusText.DOFade(1, 1.5f);
        }
    }
}
