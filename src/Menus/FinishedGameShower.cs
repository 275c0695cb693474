/*
 * Runs the end-of-game screen. StartFinishedGameScreen resets the time scale, hides the radar,
 * effects and shield objects, then fades in the logo, the score labels and one of two button
 * packs. A persisted "gameFinished" flag picks the pack: the first completion shows share and
 * next, and later completions show exit, retry, share and ranking.
 */
using Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Player;

namespace Menus
{
    public class FinishedGameShower : MonoBehaviour
    {
        public ObjectReference ObjectReference;
        public GameObject SonarBeatLogo;
        public TextMeshProUGUI ScoreLabel;
        public TextMeshProUGUI HighscoreLabel;
        public Image ExitBtn;
        public Image RetryBtn;
        public Image ShareBtn;
        public Image RankingBtn;
        public Image FirstShareBtn;
        public Image NextBtn;
        public GameObject PackBtnsFirst;
        public GameObject PackBtnsLater;

        private PlayerSaveManager _playerSaveManager;

        private void Start()
        {
            _playerSaveManager = FindObjectOfType<PlayerSaveManager>();
        }

        public void StartFinishedGameScreen()
        {
            // Runs before the fades so the DOTween tweens, which follow the time scale by default,
            // play at normal speed.
            NormalizeTimescale();
            HideCanvasElements();
            ShowSonarBeatLogo();
            ShowScoreLabels();
            ShowButtons();
        }

        private void NormalizeTimescale()
        {
            Time.timeScale = 1;
        }

        private void HideCanvasElements()
        {
            ObjectReference.RadarBase.SetActive(false);
            ObjectReference.VFXContainer.SetActive(false);
            ObjectReference.ShieldView.SetActive(false);
        }

        private void ShowSonarBeatLogo()
        {
            SonarBeatLogo.GetComponent<Image>().DOFade(1, 1.2f);
        }

        private void ShowScoreLabels()
        {
            ScoreLabel.DOFade(1, 4);
            HighscoreLabel.DOFade(1, 4);
        }

        private void ShowButtons()
        {
            // GetInt returns 0 for a missing key, so a fresh install takes the first-completion
            // path. The flag is written before the buttons appear.
            if (PlayerPrefs.GetInt("gameFinished") == 0)
            {
                PlayerPrefs.SetInt("gameFinished", 1);
                PackBtnsFirst.SetActive(true);
                PackBtnsLater.SetActive(false);
                FadeButton(FirstShareBtn);
                FadeButton(NextBtn);
            }
            else
            {
                PackBtnsFirst.SetActive(false);
                PackBtnsLater.SetActive(true);
                FadeButton(ExitBtn);
                FadeButton(RetryBtn);
                FadeButton(ShareBtn);
                FadeButton(RankingBtn);
            }
        }

        private static void FadeButton(Image btn)
        {
            // Tweens alpha to 1 over 3 s, so a button only appears to fade in if it starts
            // transparent.
            btn.DOFade(1, 3);
        }
    }
}
