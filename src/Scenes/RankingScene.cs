/*
 * Builds the Ranking scene in code, in an order where each step uses objects made before it. Build
 * first makes the thirteen ServerLeaderboard nodes, then the canvas controllers, then hands the
 * leaderboard list to BuildPages. BuildPages gives each leaderboard its page's header labels and
 * row parent, and gives RankingShower and the scroll control every page's list and scroll
 * selector. After that, Build shares the two row templates and the popup and loading overlays with
 * every leaderboard, then wires the selector, buttons and arrow navigation. Index i joins
 * leaderboard i, page "Chart"+i, list holder i, content panel i and chart name i.
 */
using System.Collections.Generic;
using Audio_SFX;
using Code.Scripts.Game.UI;
using Code.Scripts.Menus;
using Game;
using Game.Database;
using Game.Leaderboards;
using Game.UI;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The Ranking scene: the online charts (page 0 Mode Plus, pages 1-12 the themes), one
    /// ServerLeaderboard each under "Leaderboards" (they start before the pages, whose first
    /// page change asks for a chart), loading through the kept DatabaseManager's PlayersLoader.
    /// "Canvas" carries LoadScene, RankingShower, LeaderboardsScrollControl and
    /// RankingButtonSelectorDetectMouse; under it "RankingsScroll" (ScrollSnapRect over the
    /// thirteen "Chart" pages, each with its header, its row list and its scroll selector), the
    /// chart selector "RankingSelector" with the chart names, "BackBtn", "SnapToUserBtn", the
    /// notification popup and the loading overlay. A page change raises OnCallChart, which loads
    /// that page's chart. The Steam leaderboard tabs sit beside these (RankingScene.Steam.cs).
    /// </summary>
    internal static partial class RankingScene
    {
        /// <summary>
        /// Index 0 is the Mode Plus chart and 1 to 12 are the themes. The loops, the content width
        /// and the selector boxes follow this count. The fixed ScrollRect0..12, ContentPanel0..12
        /// and ServerRanking0..12 assignments reach index 12, so a smaller count throws out of
        /// range there, and a larger one leaves the extra charts off those fields.
        /// </summary>
        private const int ChartsCount = 13;

        /// <summary>
        /// Width and height of a chart page, and of the view over the pages.
        /// </summary>
        private static readonly Vector2 PageSize = new Vector2(1200f, 700f);

        /// <summary>
        /// Width and height of a row of a chart.
        /// </summary>
        private static readonly Vector2 RowSize = new Vector2(1000f, 60f);

        /// <summary>
        /// The steps run in order. The leaderboard list must be full before BuildPages, and
        /// BuildPages must run before BuildSteamLeaderboard, which finds "RankingsScroll" under the
        /// canvas by name. The back and snap buttons must be stored on the scroll control before
        /// the arrow links read them.
        /// </summary>
        public static void Build()
        {
            MainCamera();
            Node("EventSystem").AddComponent<EventSystem>();
            Node("MenuSelectionsManager").AddComponent<MenuSelectionsManager>();

            var leaderboards = Node("Leaderboards").transform;
            var serverLeaderboards = new List<ServerLeaderboard>();
            for (var i = 0; i < ChartsCount; i++)
            {
                // For example, i = 3 gives "ServerLeaderboard3" with Id 3 and IsDefaultChart true.
                // Only i = 0 is named "ServerLeaderboardPlus" and has IsDefaultChart false.
                var serverLeaderboard = Node(i == 0 ? "ServerLeaderboardPlus" : "ServerLeaderboard" + i, leaderboards).AddComponent<ServerLeaderboard>();
                serverLeaderboard.Id = i;
                serverLeaderboard.IsDefaultChart = i != 0;
                serverLeaderboards.Add(serverLeaderboard);
            }

            var canvas = Node("Canvas").transform;
            // The canvas carries the scene loader, the shower and the scroll control, and they
            // reference one another. The back button and the Steam board both rely on these.
            var loadScene = canvas.gameObject.AddComponent<LoadScene>();
            var rankingShower = canvas.gameObject.AddComponent<RankingShower>();
            rankingShower.SceneLoader = loadScene;
            var scrollControl = canvas.gameObject.AddComponent<LeaderboardsScrollControl>();
            scrollControl.RankingShower = rankingShower;
            scrollControl.HoverSprite = Placeholder<Sprite>("RankingBoxHover");
            scrollControl.RegularSprite = Placeholder<Sprite>("RankingBoxRegular");

            // One popup and one loading overlay serve all thirteen leaderboards through the loop
            // below.
            var popupManager = NotificationPopup(canvas);
            var loadingServerManager = LoadingOverlay(canvas);

            var scrollSnapRect = BuildPages(canvas, serverLeaderboards, rankingShower, scrollControl);
            // Both templates are built once, and every leaderboard holds both. Only the default
            // template, made with isDefault true, has a Star child.
            var entryDefault = Template(BuildEntry("PlayerEntryDefault", true));
            var entryPlus = Template(BuildEntry("PlayerEntryPlus", false));
            foreach (var serverLeaderboard in serverLeaderboards)
            {
                serverLeaderboard.PlayerEntryDefaultPrefab = entryDefault;
                serverLeaderboard.PlayerEntryPlusPrefab = entryPlus;
                serverLeaderboard.RankingShower = rankingShower;
                serverLeaderboard.LoadingCanvas = loadingServerManager.gameObject;
                serverLeaderboard.LoadingServerManager = loadingServerManager;
                serverLeaderboard.PopupManager = popupManager;
            }

            var rankingSelector = BuildRankingSelector(canvas, scrollSnapRect, scrollControl);
            BuildSteamLeaderboard(canvas);

            // The scene to load is given as a plain name string here.
            var backBtn = SelectableButton("BackBtn", canvas, () => loadScene.LoadNewScene("MainMenuScene"));
            Localized("BackText", backBtn.transform, "back");
            scrollControl.BackBtn = Selector<UIOptionSelectorBase>(backBtn);
            scrollControl.BackBtnSound = backBtn.GetComponent<SoundEffect>();

            // The click action starts empty because SnapToUser can only be added once the button
            // exists. Its SnapTo is then attached as a listener.
            var userBtn = SelectableButton("SnapToUserBtn", canvas, () => { });
            var snapToUser = userBtn.gameObject.AddComponent<SnapToUser>();
            userBtn.onClick.AddListener(snapToUser.SnapTo);
            Localized("SnapToUserText", userBtn.transform, "player");
            scrollControl.UserBtn = Selector<UIOptionSelectorBase>(userBtn);
            scrollControl.UserBtnSound = userBtn.GetComponent<SoundEffect>();
            snapToUser.ScrollSnapRect = scrollSnapRect;
            snapToUser.ServerRankingPlus = serverLeaderboards[0];
            snapToUser.ServerRanking1 = serverLeaderboards[1];
            snapToUser.ServerRanking2 = serverLeaderboards[2];
            snapToUser.ServerRanking3 = serverLeaderboards[3];
            snapToUser.ServerRanking4 = serverLeaderboards[4];
            snapToUser.ServerRanking5 = serverLeaderboards[5];
            snapToUser.ServerRanking6 = serverLeaderboards[6];
            snapToUser.ServerRanking7 = serverLeaderboards[7];
            snapToUser.ServerRanking8 = serverLeaderboards[8];
            snapToUser.ServerRanking9 = serverLeaderboards[9];
            snapToUser.ServerRanking10 = serverLeaderboards[10];
            snapToUser.ServerRanking11 = serverLeaderboards[11];
            snapToUser.ServerRanking12 = serverLeaderboards[12];

            // Arrows: the chart selector on top, back and snap-to-user below it.
            rankingSelector.SelectDown = scrollControl.UserBtn;
            // Up from either bottom button leads to the chart selector, and down from the selector
            // leads to the snap button. Left and right move between back and snap.
            scrollControl.UserBtn.SelectUp = rankingSelector;
            scrollControl.UserBtn.SelectLeft = scrollControl.BackBtn;
            scrollControl.BackBtn.SelectUp = rankingSelector;
            scrollControl.BackBtn.SelectRight = scrollControl.UserBtn;

            var detectMouse = canvas.gameObject.AddComponent<RankingButtonSelectorDetectMouse>();
            // The area is the selector button's parent, "RankingSelectorArea", which also holds
            // the thirteen chart boxes.
            detectMouse.RankingSelectorArea = rankingSelector.transform.parent.gameObject;
            detectMouse.RankingSelectorButton = rankingSelector;

            // This scene's Referencer only gets the loading overlay, shared with the leaderboards.
            var objectReference = Node("Referencer").AddComponent<ObjectReference>();
            objectReference.LoadingCanvas = loadingServerManager.gameObject;
            objectReference.LoadingServerManager = loadingServerManager;
        }

        //The pages side by side in a ScrollSnapRect that opens on the chart GoToChart names (that
        //chart's leaderboard sets it); each page's header, rows and scroll selector go to its
        //leaderboard, RankingShower and the scroll control
        private static ScrollSnapRect BuildPages(Transform canvas, List<ServerLeaderboard> serverLeaderboards,
            RankingShower rankingShower, LeaderboardsScrollControl scrollControl)
        {
            var scroll = Ui<ScrollRect>("RankingsScroll", canvas);
            Sized(scroll.gameObject, PageSize);
            var viewport = Sized(UiNode("RankingsViewport", scroll.transform), PageSize);
            // The content holds all pages in one row: 1200 × 13 = 15600 wide and 700 tall, while
            // the viewport shows one 1200 × 700 page at a time.
            var content = Sized(UiNode("RankingsContent", viewport.transform), new Vector2(PageSize.x * ChartsCount, PageSize.y));
            scroll.viewport = viewport;
            scroll.content = content;

            var scrollSnapRect = scroll.gameObject.AddComponent<ScrollSnapRect>();
            // Every snap to a new page raises OnCallChart with that page, and that is what loads
            // the chart's rows.
            scrollSnapRect.OnPageChanged.AddListener(core.EventDispatcher.OnCallChart);
            rankingShower.ScrollSnapRect = scrollSnapRect;
            scrollControl.ScrollController = scrollSnapRect;
            scrollControl.ScrollParent = scroll;

            var holders = new ScrollRect[ChartsCount];
            var panels = new RectTransform[ChartsCount];
            scrollControl.AllScrolls = new List<ScrollSelector>();
            for (var i = 0; i < ChartsCount; i++)
            {
                var page = Sized(UiNode("Chart" + i, content), PageSize);
                // Pages sit side by side at x = 1200 × i, so page 5 starts at 6000.
                page.anchoredPosition = new Vector2(PageSize.x * i, 0f);
                var serverLeaderboard = serverLeaderboards[i];

                // The player's own line: rank, name, score, and the star of a theme's chart or the
                // level reached and stars of the Mode Plus chart.
                var header = UiNode("CurrentPlayer", page).transform;
                serverLeaderboard.CurrentPlayerRank = Label("CurrentPlayerRank", header);
                serverLeaderboard.CurrentPlayerUsername = Label("CurrentPlayerUsername", header);
                serverLeaderboard.CurrentPlayerHighscore = Label("CurrentPlayerHighscore", header);
                // Theme charts show a star, which starts hidden. The Mode Plus chart (index 0)
                // shows the level reached and the stars instead.
                if (serverLeaderboard.IsDefaultChart)
                {
                    serverLeaderboard.CurrentStarDefault = Hidden(Ui<Image>("CurrentStarDefault", header));
                }
                else
                {
                    serverLeaderboard.CurrentPlayerLevel = Label("CurrentPlayerLevel", header);
                    serverLeaderboard.CurrentPlayerPlusStars = Label("CurrentPlayerPlusStars", header);
                }

                Localized("RankTitle", page, "rank");
                Localized("PlayerTitle", page, "player");
                Localized("ScoreTitle", page, "scoreRanking");
                serverLeaderboard.NoResultsTxt = Label("NoResultsTxt", page, "NO RESULTS");
                // The text exists from the start but stays invisible at alpha 0.
                serverLeaderboard.NoResultsTxt.alpha = 0f;

                // The rows' list: it scrolls up and down inside its own view.
                var holder = Ui<ScrollRect>("ScrollRect" + i, page);
                // The list view is 1000 wide and 700 − 200 = 500 tall. The holder is then given
                // the same size.
                var listView = Sized(UiNode("Viewport", holder.transform), new Vector2(RowSize.x, PageSize.y - 200f));
                Sized(holder.gameObject, listView.sizeDelta);
                // The panel is 60 × 50 = 3000 tall, room for fifty rows of RowSize height. Rows
                // are placed under it as children through EntriesParent.
                var panel = Sized(UiNode("ContentPanel" + i, listView.transform), new Vector2(RowSize.x, RowSize.y * 50));
                holder.viewport = listView;
                holder.content = panel;
                serverLeaderboard.EntriesParent = panel.gameObject;
                holders[i] = holder;
                panels[i] = panel;

                // The selector is 20 wide and 500 tall, the same height as the list view beside
                // it. Its Scrollbar starts at value 1, the end of its range.
                var scrollSelector = Sized(UiNode("ScrollSelector" + i, page), new Vector2(20f, PageSize.y - 200f)).gameObject.AddComponent<ScrollSelector>();
                scrollSelector.ScrollbarSelector = scrollSelector.gameObject.AddComponent<Scrollbar>();
                scrollSelector.ScrollbarSelector.value = 1f;
                scrollControl.AllScrolls.Add(scrollSelector);
            }

            // RankingShower takes each page's list and panel through separate numbered fields,
            // filled from the arrays by index.
            rankingShower.ScrollRect0 = holders[0];
            rankingShower.ScrollRect1 = holders[1];
            rankingShower.ScrollRect2 = holders[2];
            rankingShower.ScrollRect3 = holders[3];
            rankingShower.ScrollRect4 = holders[4];
            rankingShower.ScrollRect5 = holders[5];
            rankingShower.ScrollRect6 = holders[6];
            rankingShower.ScrollRect7 = holders[7];
            rankingShower.ScrollRect8 = holders[8];
            rankingShower.ScrollRect9 = holders[9];
            rankingShower.ScrollRect10 = holders[10];
            rankingShower.ScrollRect11 = holders[11];
            rankingShower.ScrollRect12 = holders[12];
            rankingShower.ContentPanel0 = panels[0];
            rankingShower.ContentPanel1 = panels[1];
            rankingShower.ContentPanel2 = panels[2];
            rankingShower.ContentPanel3 = panels[3];
            rankingShower.ContentPanel4 = panels[4];
            rankingShower.ContentPanel5 = panels[5];
            rankingShower.ContentPanel6 = panels[6];
            rankingShower.ContentPanel7 = panels[7];
            rankingShower.ContentPanel8 = panels[8];
            rankingShower.ContentPanel9 = panels[9];
            rankingShower.ContentPanel10 = panels[10];
            rankingShower.ContentPanel11 = panels[11];
            rankingShower.ContentPanel12 = panels[12];
            return scrollSnapRect;
        }

        //A chart's row: rank, name and score, the first place's medal and (theme charts) the star
        private static GameObject BuildEntry(string name, bool isDefault)
        {
            // The row has no parent; Template turns it into the shared prefab-like source that
            // leaderboards copy.
            var row = Sized(UiNode(name, null), RowSize).gameObject;
            var entry = row.AddComponent<LeaderboardEntry>();
            entry.IsDefaultEntry = isDefault;
            entry.LabelRank = Label("LabelRank", row.transform);
            entry.LabelUsername = Label("LabelUsername", row.transform);
            entry.LabelHighscore = Label("LabelHighscore", row.transform);
            entry.Medal = Ui<Image>("Medal", row.transform, false).gameObject;
            if (isDefault)
            {
                // Only default (theme) rows get the star, and it starts hidden like the header's
                // star.
                entry.Star = Hidden(Ui<Image>("Star", row.transform));
            }

            return row;
        }

        //The chart selector: its text is the chart being shown, the chart names sit on boxes
        //whose sprite shows whether the charts are being browsed
        private static UIMultiButtonSelector BuildRankingSelector(Transform canvas, ScrollSnapRect scrollSnapRect, LeaderboardsScrollControl scrollControl)
        {
            var area = UiNode("RankingSelectorArea", canvas).transform;
            // The click action is empty; page changes reach the charts through MultiButtonsScroll
            // instead.
            var button = SelectableButton("RankingSelector", area, () => { });
            PointerCollider(button.gameObject);
            var selector = button.gameObject.AddComponent<UIMultiButtonSelector>();
            selector.ThisButton = button;
            selector.SoundEffect = button.GetComponent<SoundEffect>();
            selector.IgnoreEnable = true;
            selector.IgnoreClick = true;
            selector.OptionText = Localized("RankingTitle", button.transform, "ranking");
            selector.MultiButtonsScroll = scrollSnapRect;
            selector.ScrollBars = scrollControl;
            selector.LatinFontMat = FontMaterial("LatinFontMat");
            selector.CyrillicFontMat = FontMaterial("CyrillicFontMat");
            selector.ChiJapFontMat = FontMaterial("ChiJapFontMat");
            selector.KorFontMat = FontMaterial("KorFontMat");
            // The starting material is the Latin one, and the other three are kept for switching
            // scripts.
            selector.FontMaterial = selector.LatinFontMat;

            selector.OtherButtonsTexts = new List<TextMeshProUGUI>();
            // Each box starts with the regular sprite from the scroll control. Its text key is
            // "mode" for i = 0 and "theme" + i for the rest, e.g. "theme7" for i = 7.
            for (var i = 0; i < ChartsCount; i++)
            {
                var box = Ui<Image>("ChartBox" + i, area);
                box.sprite = scrollControl.RegularSprite;
                selector.OtherButtonsTexts.Add(Localized("ChartName" + i, box.transform, i == 0 ? "mode" : "theme" + i));
            }

            // The scroll control gets the selector back, so the two point at each other.
            scrollControl.RankingSelector = selector;
            return selector;
        }

        #region Shorthands

        /// <summary>
        /// The cast works only on nodes that have a RectTransform, such as those made by UiNode. It
        /// throws InvalidCastException otherwise. The resized RectTransform is returned so calls
        /// can be chained.
        /// </summary>
        private static RectTransform Sized(GameObject node, Vector2 size)
        {
            var rectTransform = (RectTransform)node.transform;
            rectTransform.sizeDelta = size;
            return rectTransform;
        }

        #endregion
    }
}
