/*
 * Shows a score number at a given anchored position, fades it out and, unless the object has been
 * destroyed by then, resets it. ShowScore is a coroutine: it places and colors the text, starts a
 * one-second alpha fade, waits HideTime, then calls UpdateScore again with the hidden position and
 * 0. Start must have run first, since both the text and rect components are cached there.
 */
using System.Collections;
using System.Collections.Generic;
using core.configs;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace HUD
{
    /// <summary>
    /// This is a script for the display and messaging.
    /// Put text on the screen for gameplay or informative purposes.
    /// </summary>
    public class DisplayScore : MonoBehaviour
    {
        /// <summary>
        /// Flipped by every UpdateScore call, so a full ShowScore run flips it twice and ends where
        /// it began; a run cut short by destruction leaves it flipped once.
        /// </summary>
        public bool ScoreVisible;
        
        private TextMeshProUGUI _textMesh;
        private RectTransform _scoreRect;
        private readonly Vector3 _hiddenPosition = new Vector3(-2500,-2500,0);
        private const float HideTime = 1f;
        private bool _destroyed;

        #region Set-up Methods
        /// <summary>
        /// Auto-initialize the internal members
        /// </summary>
        private void Start()
        {
            _textMesh = GetComponent<TextMeshProUGUI>();
            _scoreRect = GetComponent<RectTransform>();
        }

        private void OnDestroy()
        {
            _destroyed = true;
            StopCoroutine("ShowScore");
        }

        #endregion

        public IEnumerator ShowScore(Vector3 positionOnScreen, int score)
        {
            UpdateScore(positionOnScreen, score);

            // Fades alpha to 0 over 1 second, matching HideTime, so the text has faded by the time
            // it is moved away.
            DOTween.ToAlpha(() => _textMesh.color, x => _textMesh.color = x, 0, 1);

            var startTime = Time.time;
            
            while (Time.time < startTime + HideTime)
            {
                yield return null;
            }

            if (_destroyed)
            {
                yield break;
            }
            
            // Score 0 matches no case in UpdateColor, so the text keeps its current color.
            UpdateScore(_hiddenPosition, 0);       
        }

        private static void UpdateColor(UnityEngine.UI.Graphic text, int score)
        {
            // Only scores 1, 3, 5, 7, 10 and 99 set a color; any other value leaves the text's
            // previous color, alpha included.
            switch (score)
            {
                case 1:
                    text.color = ScoreColors.Red;
                    break;
                
                case 3:
                    text.color = ScoreColors.Red;
                    break;
                
                case 5:
                    text.color = ScoreColors.Orange;
                    break;
                
                case 7:
                    text.color = ScoreColors.Orange;
                    break;
                
                case 10:
                    text.color = ScoreColors.Green;
                    break;
                
                case 99:
                    text.color = ScoreColors.Blue;
                    break;
            }
        }

        private void UpdateScore(Vector3 positionOnScreen, int score)
        {
            UpdateColor(_textMesh, score);

            ScoreVisible = !ScoreVisible;
            _textMesh.text = score.ToString();
            _scoreRect.anchoredPosition = positionOnScreen;
        }
    }
}
