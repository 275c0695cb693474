/*
 * Moves keyboard or pad focus between the ranking tab selector and the scrollable ranking lists.
 * While RankingSelector is focused, Apply enters the lists: button sounds go off, the selector is
 * disabled and its scroll enabled. Apply or Cancel leaves again, restoring sounds and reselecting
 * the selector after a short delay. Update ignores input after entry until a navigation or options
 * release arrives. Separately, scrolling the paging rect enables the list on the current page, and
 * a chart call or DeselectScrollbars disables lists and sets their scrollbar value back to 1.
 */
using System.Collections.Generic;
using Game.UI;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Leaderboards
{
    public class LeaderboardsScrollControl : MonoBehaviour
	{

        public UIMultiButtonSelector RankingSelector;
        public ScrollSnapRect ScrollController;
        public RankingShower RankingShower;

        public ScrollRect ScrollParent;

        public UIOptionSelectorBase BackBtn;
        public UIOptionSelectorBase UserBtn;

        public Audio_SFX.SoundEffect BackBtnSound;
        public Audio_SFX.SoundEffect UserBtnSound;

        public Sprite HoverSprite;
        public Sprite RegularSprite;

        public List<ScrollSelector> AllScrolls;

        #region Unity Methods
        void Awake()
        {
            // Fires on every scroll movement, not only on page changes, and each time re-enables
            // the list on the current page.
            ScrollParent.onValueChanged.AddListener(SelectCurrentScrollbar);
            // Removed again in OnDestroy, so the shared event no longer reaches a destroyed
            // object.
            core.EventDispatcher.CallChartEvent += ReselectChart;
        }

        void OnDestroy()
        {
            core.EventDispatcher.CallChartEvent -= ReselectChart;
        }

        void Start()
        {
            _selectionsManager = core.utilities.Finder.FindSelectionsManager();
        }
        #endregion

        /// <summary>
        /// True while focus is inside the ranking lists.
        /// </summary>
        private bool _inLeaderboards;
        /// <summary>
        /// Set on entry and cleared by the next navigation or options release, so that release
        /// cannot also count as leaving.
        /// </summary>
        private bool _checkButtonRelease;
        private MenuSelectionsManager _selectionsManager;

        public void SelectLeaderboard() 
        {
            BackBtnSound.IsActive = false;
            UserBtnSound.IsActive = false;
            RankingShower.RankingsSelected = true;
            RankingSelector.PointerExit();
            RankingSelector.enabled = false;
            UpdateRankingBoxGraphic(true);
            RankingSelector.MultiButtonsScroll.enabled = true;
            _inLeaderboards = true;
            _checkButtonRelease = true;
        }

        public void DeselectLeaderboard() 
        {
            BackBtnSound.IsActive = true;
            UserBtnSound.IsActive = true;
            _inLeaderboards = false;
            _checkButtonRelease = false;
            RankingSelector.MultiButtonsScroll.enabled = false;
            UpdateRankingBoxGraphic(false);
            // Reselection is deferred to WaitAndSelect instead of happening in this frame.
            StartCoroutine(WaitAndSelect());
        }

        /// <summary>
        /// Swaps the background sprite on the parent of each of the selector's other button texts:
        /// the hover sprite while inside, the regular one after leaving.
        /// </summary>
        void UpdateRankingBoxGraphic(bool selected)
        {
            for (int i = 0; i < RankingSelector.OtherButtonsTexts.Count; i++)
            {
                var graph = RankingSelector.OtherButtonsTexts[i].transform.parent.GetComponent<Image>();
                graph.sprite = selected ? HoverSprite : RegularSprite;
            }
        }

        System.Collections.IEnumerator WaitAndSelect()
        {
            // Waits at least 0.05 s of game time, so the selector is re-enabled on a later frame
            // than the press that left.
            var startTime = Time.time;
            while (Time.time < startTime + 0.05f)
            {
                yield return null;
            }
            RankingSelector.enabled = true;
            RankingSelector.SelectExternal();
            RankingShower.RankingsSelected = false;
        }

        void Update()
        {
            // Outside the lists, only Apply on the focused selector matters; every other case
            // returns early.
            if (!_inLeaderboards && RankingSelector.AmISelected) 
            {
                if (core.InputHandler.Apply()) 
                {
                    SelectLeaderboard();
                }
                return;
            }

            // The first navigation or options release after entry clears the guard and ends this
            // frame's handling.
            if (core.InputHandler.ProcessNavigationRelease() || core.InputHandler.ProcessOptionsRelease()) 
            {
                if (_checkButtonRelease) 
                {
                    _checkButtonRelease = false;
                    return;
                }
            }
            // Until that release, no input can leave the lists.
            if (_checkButtonRelease)
                return;

            if (_inLeaderboards) 
            {
                if (core.InputHandler.Apply() || core.InputHandler.Cancel()) 
                {
                    DeselectLeaderboard();
                    return;
                }
            }
        }

        void ControlButtonsSelection()
        {
            // While inside, clears the selection flags on the back and user buttons and on the
            // menu selections manager.
            if (_inLeaderboards) 
            {
                BackBtn.AmISelected = false;
                UserBtn.AmISelected = false;
                _selectionsManager.IsMenuOptionSelected = false;
            }
        }

        public void SelectCurrentScrollbar(Vector2 scrollPos)
        {
            // CurrentPage indexes AllScrolls directly, so the list order must match the page
            // order.
            AllScrolls[ScrollController.CurrentPage].ScrollEnabled = true;
        }

        /// <summary>
        /// chart is used as an index into AllScrolls, which must match the page order.
        /// </summary>
        void ReselectChart(int chart) 
        {
            AllScrolls[chart].ScrollEnabled = false;
            AllScrolls[chart].ScrollbarSelector.value = 1f;
        }

        public void DeselectScrollbars() 
        {
            for (int i = 0; i < AllScrolls.Count; i++)
            {
                AllScrolls[i].ScrollEnabled = false;
                AllScrolls[i].ScrollbarSelector.value = 1f;
            }    
        }
    }
}
