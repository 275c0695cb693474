/*
 * Builds the end-of-song screen for the song index held by NextTheme. StartFinishedSongScreen
 * first picks the line and particle sprites and the glow colour for that index. It then starts
 * DOTween fades and scales for the title, lines, scores and buttons, which run together over three
 * to four seconds. Indices 0 to 11 each have their own sprites and colour, while any other index
 * keeps the sprites already assigned and gets a white glow. ShowRecap is a separate public entry
 * that hands over to the recap manager.
 */
using Code.Scripts.Music;
using core;
using DG.Tweening;
using Music;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static core.configs.Names;
using core.configs;

namespace Code.Scripts.Menus
{
    public class FinishedSongShower : MonoBehaviour
    {
        public GameObject ThemeNameLabel, ThemeParticles;
        public Image RightLine, LeftLine, LabelParticles;
        public TextMeshProUGUI ScoreLabel, HighscoreLabel;
        public Image ExitBtn, RetryBtn, ShareBtn, RankingBtn;
        public ThemeRecapManager ThemeRecapManager;
        public NextTheme NextTheme;
        private Material _themeNameMaterial;

        /// <summary>
        /// One line sprite for each song index from 0 to 11, in the order the switch below uses.
        /// </summary>
        public Sprite LineAdrift, LineHigh, LineCrow, LineBale, LineAfternoon, LineCut, 
            LineDeep, LineCruising, LineFeeling, LineDavy, LineSea, LineEternal;

        /// <summary>
        /// Particle sprites, indexed the same way as the line sprites.
        /// </summary>
        public Sprite PartAdrift, PartHigh, PartCrow, PartBale, PartAfternoon, PartCut,
            PartDeep, PartCruising, PartFeeling, PartDavy, PartSea, PartEternal;

        public void StartFinishedSongScreen()
        {
            SetLinesAndParticles();
            ShowThemeNameLabel();
            ShowLines();
            ShowScoreLabels();
            ShowButtons();
        }

        /// <summary>
        /// Both side lines share one sprite. SetNativeSize then resizes the particle image to
        /// whatever sprite it holds, including a sprite kept from before when the index is outside
        /// 0 to 11.
        /// </summary>
        private void SetLinesAndParticles()
        {
            switch (NextTheme.ActiveSong)
            {
                case 0:
                    RightLine.sprite = LeftLine.sprite = LineAdrift;
                    LabelParticles.sprite = PartAdrift;
                    break;
                case 1:
                    RightLine.sprite = LeftLine.sprite = LineHigh;
                    LabelParticles.sprite = PartHigh;
                    break;
                case 2:
                    RightLine.sprite = LeftLine.sprite = LineCrow;
                    LabelParticles.sprite = PartCrow;
                    break;
                case 3:
                    RightLine.sprite = LeftLine.sprite = LineBale;
                    LabelParticles.sprite = PartBale;
                    break;
                case 4:
                    RightLine.sprite = LeftLine.sprite = LineAfternoon;
                    LabelParticles.sprite = PartAfternoon;
                    break;
                case 5:
                    RightLine.sprite = LeftLine.sprite = LineCut;
                    LabelParticles.sprite = PartCut;
                    break;
                case 6:
                    RightLine.sprite = LeftLine.sprite = LineDeep;
                    LabelParticles.sprite = PartDeep;
                    break;
                case 7:
                    RightLine.sprite = LeftLine.sprite = LineCruising;
                    LabelParticles.sprite = PartCruising;
                    break;
                case 8:
                    RightLine.sprite = LeftLine.sprite = LineFeeling;
                    LabelParticles.sprite = PartFeeling;
                    break;
                case 9:
                    RightLine.sprite = LeftLine.sprite = LineDavy;
                    LabelParticles.sprite = PartDavy;
                    break;
                case 10:
                    RightLine.sprite = LeftLine.sprite = LineSea;
                    LabelParticles.sprite = PartSea;
                    break;
                case 11:
                    RightLine.sprite = LeftLine.sprite = LineEternal;
                    LabelParticles.sprite = PartEternal;
                    break;
            }

            LabelParticles.SetNativeSize();
        }

        private void ShowThemeNameLabel()
        {
            var textMesh = ThemeNameLabel.GetComponent<TextMeshProUGUI>();
            textMesh.text = GetThemeName();
            var themeColor = GetThemeColorGlow();
            // The shared font material is cloned first so the glow set below tints only this label
            // and not every text using the same font asset; the clone of the last call goes.
            _themeNameMaterial = core.utilities.TextUtils.CopyFontMaterial(textMesh, _themeNameMaterial);
            // Glow power 0.115 and the theme colour are set on the copied material.
            // UpdateMeshPadding then recalculates the text mesh padding so the glow fits.
            textMesh.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower, 0.115f);
            textMesh.fontSharedMaterial.SetColor(ShaderUtilities.ID_GlowColor, themeColor);
            textMesh.UpdateMeshPadding();

            // Over four seconds the particles scale to 1, the particle image and title fade in,
            // and the font size tweens from its current value to 125.
            ThemeParticles.transform.DOScale(1, 4);
            LabelParticles.DOFade(1, 4);
            DOTween.To(() => textMesh.fontSize, x => textMesh.fontSize = x, 125, 4);
            textMesh.DOFade(1, 4);
        }
        /// <summary>
        /// Passes false to the recap manager. StartFinishedSongScreen does not call this.
        /// </summary>
        public void ShowRecap()
        {
            ThemeRecapManager.ShowRecapData(false);
        }
        private void ShowLines()
        {
            RightLine.DOFade(1, 3.5f);
            LeftLine.DOFade(1, 3.5f);
        }

        private void ShowScoreLabels()
        {
            ScoreLabel.DOFade(1, 3.5f);
            HighscoreLabel.DOFade(1, 3.5f);
        }

        private void ShowButtons()
        {
            FadeButton(ExitBtn);
            FadeButton(RetryBtn);
            FadeButton(ShareBtn);
            FadeButton(RankingBtn);
        }

        /// <summary>
        /// Each button fades to full opacity over three seconds, half a second shorter than the
        /// lines and score labels.
        /// </summary>
        private static void FadeButton(Image btn)
        {
            btn.DOFade(1, 3);
        }

        /// <summary>
        /// Song indices start at zero but theme keys start at one: ActiveSong 0 looks up Theme1 and
        /// ActiveSong 11 looks up Theme12.
        /// </summary>
        private string GetThemeName()
        {
            return ThemeNames.GetThemeTitle("Theme" + (NextTheme.ActiveSong + 1));
        }
        
        /// <summary>
        /// Returns the glow colour for the current song index, or white outside 0 to 11.
        /// </summary>
        private Color GetThemeColorGlow()
        {
            switch (NextTheme.ActiveSong)
            {
                case 0:
                    return Colors.Adrift;
                case 1:
                    return Colors.HighTide;
                case 2:
                    return Colors.CrowFlies;
                case 3: 
                    return Colors.BaleOut;
                case 4:
                    return Colors.Afternoon;
                case 5:
                    return Colors.CutRun;
                case 6:
                    return Colors.DeepSix;
                case 7:
                    return Colors.Cruising;
                case 8:
                    return Colors.FeelingBlue;
                case 9:
                    return Colors.DavyJones;
                case 10:
                    return Colors.SeaBreeze;
                case 11:
                    return Colors.EternalBeat;
            }
            return Colors.White;
        }
    }
}
