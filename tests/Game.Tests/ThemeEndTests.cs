using System;
using System.IO;
using core.configs;
using DG.Tweening;
using Enemies;
using Menus;
using Music;
using Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The end of a theme (recap, next theme unlocked, saved and started; the finished game after
    /// the last theme), the theme selector and Mode Plus, then the rules they rest on. Theme 0's
    /// chart: unplayable at 26 s, endsong at 27.75 s (a beat before the lap ends); themes 1 to 11:
    /// unplayable at 14 s, endsong at 15.75 s; theme 12: endgame at 16 s.
    /// </summary>
    public class ThemeEndTests
    {
        /// <summary>A guest at the menu, with a save that makes Play go straight to the game.</summary>
        private static PlayerSaveManager GuestAtMenu(GameRun run, Action<PlayerSaveManager> save = null)
        {
            run.Play("wait 11", "click GuestBtn", "wait 1");
            var saveManager = Object.FindObjectOfType<PlayerSaveManager>();
            PlayerSaveManager.SaveSynchSetting(1);
            saveManager.SaveFinishedTutorial(true);
            save?.Invoke(saveManager);
            return saveManager;
        }

        private static string Text(string name)
        {
            return GameObject.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;
        }

        [Fact]
        public void ThemeZeroPlayedToItsEndShowsTheRecapThenUnlocksSavesAndStartsThemeOne()
        {
            using var run = new GameRun();
            run.StartTheme(0, true);

            // The run's figures as they stand when the recap is taken.
            int spawned = 0, perfects = 0, goods = 0, maxChain = 0;
            run.WaitForRecap(30, () =>
            {
                var scoreManager = Object.FindObjectOfType<ScoreManager>();
                spawned = Object.FindObjectOfType<EnemyGeneration>().TotalEnemiesSpawned;
                perfects = scoreManager.TotalPerfects;
                goods = scoreManager.TotalGoods;
                maxChain = scoreManager.MaxChain;
            });

            Assert.True(spawned > 0);
            Assert.Equal(spawned.ToString(), Text("TotalEnemiesText"));
            // The share destroyed is the notes taken of those spawned.
            Assert.Equal(Mathf.RoundToInt((float)(perfects + goods) / spawned * 100) + "%", Text("TotalDestroyedText"));
            Assert.Equal(perfects.ToString(), Text("TotalPerfectsText"));
            Assert.Equal("+" + maxChain, Text("MaxChainText"));

            var nextTheme = Object.FindObjectOfType<NextTheme>();
            run.WaitUntil(() => nextTheme.ActiveSong == 1, 5);
            var saveManager = Object.FindObjectOfType<PlayerSaveManager>();
            Assert.Equal("110000000000", saveManager.GetUnlockedThemes());
            Assert.True(saveManager.GetSelectorOn());
            Assert.Equal(1, PlayerPrefs.GetInt("ShowUnlocked"));
            Assert.Equal(1, PlayerPrefs.GetInt("ShowTheme"));
            Assert.Equal(1, PlayerPrefs.GetInt("LevelOn"));

            // Theme 1 starts on the next lap.
            run.Play("wait 1");
            Assert.Contains("--------- Starting song 1", run.Output);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void TheLastThemesEndLeadsToTheFinishedGameScreenAndUnlocksModePlus()
        {
            using var run = new GameRun();
            run.StartTheme(11, true);
            var saveManager = Object.FindObjectOfType<PlayerSaveManager>();

            // Theme 11's end moves on to the final song, whose end finishes the game and alone
            // earns EternalBeat.
            var nextTheme = Object.FindObjectOfType<NextTheme>();
            run.WaitUntil(() => nextTheme.ActiveSong == 12, 20);
            Assert.Equal(0, PlayerPrefs.GetInt("Eternal"));
            var gameManager = Object.FindObjectOfType<GameManager>();
            run.WaitUntil(() => gameManager.OnFinishedGame, 25);
            Assert.True(saveManager.GetPlusUnlocked());
            Assert.Equal(1, PlayerPrefs.GetInt("Eternal"));

            run.WaitUntil(() => GameObject.Find("FinishedGameMenu") != null, 3);
            run.Play("wait 4");
            Assert.Equal(1, PlayerPrefs.GetInt("gameFinished"));
            Assert.NotNull(GameObject.Find("NextButton"));
            Assert.NotNull(GameObject.Find("Submarine"));
            Assert.True(File.Exists(gameManager.LastCapturedImage));
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void InTheNextThemeEachOfTheShieldsRingsTurnsByOneTween()
        {
            using var run = new GameRun();
            run.StartTheme(10, true);
            var nextTheme = Object.FindObjectOfType<NextTheme>();
            run.WaitUntil(() => nextTheme.ActiveSong == 11, 20);
            run.Play("wait 3");
            var shieldRadar = Object.FindObjectOfType<Code.Scripts.Game.UI.ShieldRadar>();

            Assert.Equal(1, shieldRadar.OutCircleTransform.DOKill());
            Assert.Equal(1, shieldRadar.InCircleTransform.DOKill());
        }

        [Fact]
        public void AFinishLineBrokenAsTheThemeEndsLeavesNoStandbyOnTheNextTheme()
        {
            // The line shows at beat 100 and stands at beat 111.5, so the metronome breaks it just
            // before the lap that starts theme 1.
            var chart = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "charts/theme0.json"))
                .Replace("\"beat\": 84, \"text\": \"showFinishLine\"", "\"beat\": 100, \"text\": \"showFinishLine\"")
                .Replace("\"beat\": 96, \"text\": \"none;none;bomb_1\"", "\"beat\": 111.5, \"text\": \"none;none;bomb_1\"");
            using var run = new GameRun();
            run.StartTheme(0, true, chart);
            var nextTheme = Object.FindObjectOfType<NextTheme>();

            run.WaitUntil(() => nextTheme.ActiveSong == 1, 35);
            run.Play("wait 3");

            Assert.False(Object.FindObjectOfType<VfxAnimationsPlayer>().SonarStandby.activeSelf);
        }

        [Fact]
        public void TheRecapOfThemeElevenCountsItsOwnNotesAlone()
        {
            using var run = new GameRun();
            run.StartTheme(10, true);
            var nextTheme = Object.FindObjectOfType<NextTheme>();
            run.WaitUntil(() => nextTheme.ActiveSong == 11, 20);

            run.WaitForRecap(20);

            // Theme 11's chart has four notes.
            Assert.Equal("4", Text("TotalEnemiesText"));
        }

        [Fact]
        public void TheSelectorShowsTheNewUnlockRefusesALockedThemeAndStartsAnUnlockedOne()
        {
            using var run = new GameRun();
            // What the end of theme 0 leaves: theme 1 unlocked and new, the selector on.
            GuestAtMenu(run, save =>
            {
                save.SaveUnlockedThemes("110000000000");
                Object.FindObjectOfType<PlayerManager>().SetShowSelectorOn(true);
                GameManager.SetNewUnlockedTheme(1);
            });

            var selector = Object.FindObjectOfType<ThemeSelectorManager>();
            run.Play("click PlayBtn", "wait 3");
            Assert.True(selector.ThemeSelectorScreen.activeSelf);
            Assert.Equal(1, selector.ScrollSnapRect.CurrentPage);
            Assert.Equal("lock_explode", selector.LockImg2.GetComponent<Animator>().CurrentStateName);
            Assert.Equal(0, PlayerPrefs.GetInt("ShowUnlocked"));
            // The padlock's explosion leaves the theme's own picture and no padlock.
            run.Play("wait 2");
            Assert.Same(selector.ThemeSpr2, selector.ThemeImg2.sprite);
            Assert.Equal(1f, selector.ThemeImg2.color.a);
            Assert.Equal(0f, selector.LockImg2.GetComponent<UnityEngine.UI.Image>().color.a);
            Assert.True(selector.LockImg3.activeSelf);
            Assert.False(selector.LockImg1.activeSelf);

            // Theme 2 is locked: its padlock shakes and nothing starts.
            var locked = run.Play("swipe left", "wait 0.5", "click PlayBtnSelector", "wait 0.1");
            Assert.Contains("sound LockedSong", locked);
            Assert.True(DG.Tweening.DOTween.IsTweening(selector.LockImg3.transform, true));

            // Theme 1 starts.
            var started = run.Play("swipe right", "wait 0.5", "click PlayBtnSelector", "wait 3");
            Assert.Equal(1, PlayerPrefs.GetInt("LevelOn"));
            Assert.Contains("Loaded scene SonarScene", started);
            Assert.Equal(1, Object.FindObjectOfType<NextTheme>().ActiveSong);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void ModePlusStartsFromThemeZeroAndKeepsItsOwnScore()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                // What the end of the game leaves: Plus unlocked, the game finished once.
                GuestAtMenu(run, save => save.SavePlusUnlocked(true));
                PlayerPrefs.SetInt("gameFinished", 1);
                PlayerPrefs.SetInt("LevelOn", 5);
            }

            // The next start: the menu turns the glitch off and offers Mode Plus.
            using var next = new GameRun(dataPath);
            var menu = next.Play("wait 11", "screen", "wait 4");
            Assert.Contains("PlayBtnText", menu);
            Assert.Equal(2, PlayerPrefs.GetInt("gameFinished"));
            var started = next.Play("click ModeBtn", "wait 3");
            Assert.Contains("Loaded scene SonarScene", started);
            var gameManager = Object.FindObjectOfType<GameManager>();
            Assert.Equal("Plus", gameManager.GetModePlaying());
            Assert.Equal(0, Object.FindObjectOfType<NextTheme>().ActiveSong);
            next.Play("wait 2");
            Assert.Equal(1f, GameObject.Find("PlusText").GetComponent<TMPro.TextMeshProUGUI>().alpha);

            // Without a tap the notes reach the shield: the run's score goes to the Plus
            // highscore, not to theme 0.
            next.WaitUntil(() => gameManager.GameHasEnded, 30);
            var score = Object.FindObjectOfType<PlayerManager>().Score;
            Assert.Equal(score, ES3.Load(Saves.Keys.Highscore, Saves.SAVEDATA_FILE, -1));
            Assert.Equal("1:0:false;", ES3.Load(Saves.Keys.ThemesInfo1, Saves.THEMES_FILE, "1:0:false;"));
            Assert.DoesNotContain("Error:", next.Output);
        }

        [Fact]
        public void AThemeWhoseNextIsUnlockedEndsOnTheFinishedSongScreenWithItsRecap()
        {
            using var run = new GameRun();
            run.Play("wait 1");
            Object.FindObjectOfType<PlayerSaveManager>().SaveUnlockedThemes("111000000000");
            run.StartTheme(1, true);

            var gameManager = Object.FindObjectOfType<GameManager>();
            run.WaitUntil(() => gameManager.OnFinishedSong, 20);
            var screen = run.Play("wait 5", "screen");

            Assert.Contains("ThemeNameFinishedSong: High Tide", screen);
            Assert.Contains("TotalEnemiesText: ", screen);
            Assert.Null(GameObject.Find("HudView"));
            // The theme is not left: no theme is unlocked and no other one starts.
            Assert.Equal(1, Object.FindObjectOfType<NextTheme>().ActiveSong);
            Assert.Equal("111000000000", Object.FindObjectOfType<PlayerSaveManager>().GetUnlockedThemes());
            Assert.DoesNotContain("Error:", run.Output);
        }
    }
}
