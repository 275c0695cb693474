/*
 * Runs the game-over screen. StartGameOverScreen resets the time scale, then starts the label,
 * score, button and ellipse animations, which all play at once.
 */
using core.configs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Menus
{
    public class GameOverShower : MonoBehaviour
    {
        public GameObject GameOverLabel;
        public TextMeshProUGUI ScoreLabel;
        public TextMeshProUGUI HighscoreLabel;
        public Image ExitBtn;
        public Image RetryBtn;
        public Image ShareBtn;
        public Image RankingBtn;
        public GameObject Elipse;

        public void StartGameOverScreen()
        {
            NormalizeTimescale();
            ShowGameOverLabel();
            ShowScoreLabels();
            ShowButtons();
            AnimateElipse();
        }

        private void NormalizeTimescale()
        {
            Time.timeScale = 1;
        }

        private void ShowGameOverLabel()
        {
            var textMesh = GameOverLabel.GetComponent<TextMeshProUGUI>();
            // We don't want the materials to be read-only
            textMesh.fontSharedMaterial = Instantiate(textMesh.fontSharedMaterial);
            textMesh.fontSharedMaterial.SetFloat(TMPro.ShaderUtilities.ID_GlowPower, 0.115f);
            textMesh.fontSharedMaterial.SetColor(TMPro.ShaderUtilities.ID_GlowColor, Colors.White);
            // Recomputes mesh padding from the changed material properties.
            textMesh.UpdateMeshPadding();
            // Font size grows to 165 and alpha rises to 1 over the same 6 s.
            DOTween.To(() => textMesh.fontSize, x => textMesh.fontSize = x, 165, 6);
            textMesh.DOFade(1, 6);
        }

        private void ShowScoreLabels()
        {
            ScoreLabel.DOFade(1, 4);
            HighscoreLabel.DOFade(1, 4);
        }

        private void ShowButtons()
        {
            // Each button fades to full alpha over 3 s.
            FadeButton(ExitBtn);
            FadeButton(RetryBtn);
            FadeButton(ShareBtn);
            FadeButton(RankingBtn);
        }

        private static void FadeButton(Image btn)
        {
            btn.DOFade(1, 3);
        }

        private void AnimateElipse()
        {
            var elipserAnimator = Elipse.GetComponent<Animator>();
            // Plays the gameOver_elipse state on the Animator attached to Elipse.
            elipserAnimator.Play("gameOver_elipse");
        }
    }
}
