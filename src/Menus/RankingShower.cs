/*
 * Drives the rankings screen. Start plays the ambient theme, grants a one-time achievement tracked
 * by a PlayerPrefs flag, sets the controller light, marks the scene as on in the GameManager and
 * enables input. SnapTo and GoToElement scroll the list on the page shown by ScrollSnapRect so
 * that a row given earlier through SetTarget comes into view. GetHolder and GetContent pick that
 * page's scroll rect and content panel by the same index. Update polls the back input unless
 * RankingsSelected is set, and GoBack loads the main menu scene once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using core;
using core.configs;
using core.utilities;
using Game;

namespace Menus
{
    public class RankingShower : MonoBehaviour
    {
        private GameManager _gameManager;
        public LoadScene SceneLoader;
        public ScrollSnapRect ScrollSnapRect;

        /// <summary>
        /// Set by the first GoBack, so back presses that arrive before the scene changes do not
        /// request the main menu load again.
        /// </summary>
        private bool _cancelled = false;
        /// <summary>
        /// Added to the target's world y before snapping, so the point SnapOffset above the row is
        /// the one aligned and the row sits below it.
        /// </summary>
        private const float SnapOffset = 130f;
        /// <summary>
        /// Null until SetTarget is called; SnapTo does nothing while it is null.
        /// </summary>
        private RectTransform _target;

        //Scroll
        public ScrollRect ScrollRect0;
        public ScrollRect ScrollRect1;
        public ScrollRect ScrollRect2;
        public ScrollRect ScrollRect3;
        public ScrollRect ScrollRect4;
        public ScrollRect ScrollRect5;
        public ScrollRect ScrollRect6;
        public ScrollRect ScrollRect7;
        public ScrollRect ScrollRect8;
        public ScrollRect ScrollRect9;
        public ScrollRect ScrollRect10;
        public ScrollRect ScrollRect11;
        public ScrollRect ScrollRect12;

        /// <summary>
        /// Content panel N belongs to ScrollRectN. GetHolder and GetContent both index by
        /// CurrentPage, so each pair must match for GoToElement to work. For example, page 3 uses
        /// ScrollRect3 with ContentPanel3.
        /// </summary>
        public RectTransform ContentPanel0;
        public RectTransform ContentPanel1;
        public RectTransform ContentPanel2;
        public RectTransform ContentPanel3;
        public RectTransform ContentPanel4;
        public RectTransform ContentPanel5;
        public RectTransform ContentPanel6;
        public RectTransform ContentPanel7;
        public RectTransform ContentPanel8;
        public RectTransform ContentPanel9;
        public RectTransform ContentPanel10;
        public RectTransform ContentPanel11;
        public RectTransform ContentPanel12;

        /// <summary>
        /// When true, Update skips the back check, so back input does nothing on this screen.
        /// </summary>
        public bool RankingsSelected = false;

        private void Start()
        {
            AudioHelper.LaunchTheme("Tutorial_Ambiance");
            
            // GetInt yields 0 for a missing key, so the achievement is granted on the first visit
            // only; the flag is then stored as 1.
            if (PlayerPrefs.GetInt("JustTheWayYouAre") == 0)
            {
                AchievementsManager.UnlockAchievement("WayYouAre");
                PlayerPrefs.SetInt("JustTheWayYouAre", 1);
                AchievementsManager.AddNewAchievementCompleted();
            }
            DualShockLightManager.SetDS4Light(Colors.DS4Colors.Ranking);

            // Requires a GameManager to be present in the loaded scenes, since the result is used
            // directly on the next line.
            _gameManager = FindObjectOfType<GameManager>();
            _gameManager.SetSceneOn();

            InputHandler.InputEnabled = true;
            
            // Rebuilds canvas layout immediately so RectTransform positions read afterwards
            // reflect the current layout.
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Snaps only for ranks within the first 50 and within the number of results shown, and
        /// only to a target set; otherwise the list is left where it is.
        /// </summary>
        public void SnapTo(int rank, int fullResults)
        {
            // For example, rank 12 with 40 results snaps, while rank 51, or rank 12 with 10
            // results, returns early.
            if (rank > 50 || rank > fullResults || _target == null)
            {
                return;
            }
            GoToElement();
        }

        /// <summary>
        /// Performs the snap without SnapTo's rank and null checks, so a target must already be set
        /// when this is called directly.
        /// </summary>
        public void GoToElement()
        {
            var hold = GetHolder();
            var content = GetContent();
            
            Canvas.ForceUpdateCanvases();
            
            // Both points are converted into the holder's local space, and the content gets the
            // vector from the target point to its own pivot. For example, a content pivot at local
            // (0, 200) and a target point at (0, -300) give anchoredPosition (0, 500).
            content.anchoredPosition =
                (Vector2) hold.transform.InverseTransformPoint(content.position) -
                (Vector2) hold.transform.InverseTransformPoint(new Vector3(_target.position.x,
                    _target.position.y + SnapOffset, _target.position.z));
        }

        public void SetTarget(RectTransform target)
        {
            _target = target;
        }

        /// <summary>
        /// Maps the current page to its scroll rect; any page outside 0 to 12 falls back to
        /// ScrollRect0, and GetContent falls back the same way.
        /// </summary>
        private ScrollRect GetHolder()
        {

            switch (ScrollSnapRect.CurrentPage)
            {
                case 0:
                    return ScrollRect0;
                case 1:
                    return ScrollRect1;
                case 2:
                    return ScrollRect2;
                case 3:
                    return ScrollRect3;
                case 4:
                    return ScrollRect4;
                case 5:
                    return ScrollRect5;
                case 6:
                    return ScrollRect6;
                case 7:
                    return ScrollRect7;
                case 8:
                    return ScrollRect8;
                case 9:
                    return ScrollRect9;
                case 10:
                    return ScrollRect10;
                case 11:
                    return ScrollRect11;
                case 12:
                    return ScrollRect12;

                default:
                    return ScrollRect0;
            }
        }

        private RectTransform GetContent()
        {

            switch (ScrollSnapRect.CurrentPage)
            {
                case 0:
                    return ContentPanel0;
                case 1:
                    return ContentPanel1;
                case 2:
                    return ContentPanel2;
                case 3:
                    return ContentPanel3;
                case 4:
                    return ContentPanel4;
                case 5:
                    return ContentPanel5;
                case 6:
                    return ContentPanel6;
                case 7:
                    return ContentPanel7;
                case 8:
                    return ContentPanel8;
                case 9:
                    return ContentPanel9;
                case 10:
                    return ContentPanel10;
                case 11:
                    return ContentPanel11;
                case 12:
                    return ContentPanel12;
                default:
                    return ContentPanel0;
            }
        }

        private void Update()
        {
            if (RankingsSelected)
            {
                return;
            }

            CheckBackAction(GoBack);
        }

        /// <summary>
        /// When the last input came from the keyboard, back is read from Cancel; for any other
        /// device it is read from Close.
        /// </summary>
        private void CheckBackAction(Action BackAction)
        {
            if (InputHandler.LastInputUsed == InputHandler.LastController.Keyboard ||
                InputHandler.LastInputUsed == InputHandler.LastController.Keyboard)
            {
                if (InputHandler.Cancel())
                {
                    BackAction();
                }
            }
            else if (InputHandler.Close())
            {
                BackAction();
            }
        }

        private void GoBack()
        {
            if (_cancelled)
            {
                return;
            }

            _cancelled = true;
            SceneLoader.LoadNewScene("MainMenuScene");
        }
    }
}
