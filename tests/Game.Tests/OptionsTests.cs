/*
 * Checks the options window and the keyboard controls remap through whole GameRuns that reach the
 * main menu as a guest while the host is offline. Each setting is checked in up to three places:
 * the live objects (AudioManager, sliders, toggles, Screen), settings.json or the bindings, and a
 * second GameRun on the same data path that must start with the setting applied. The helpers at
 * the end either navigate (ToMenu, ToOptions, ToControls, PointAt) or read state back (Settings,
 * SoundVolume, Binding, Text, Glyph). Each test is therefore a short command script followed by
 * asserts.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using DarkTonic.MasterAudio;
using Game.UI;
using Menus;
using System.Text.Json;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The options (language, volume, fullscreen, settings.json) and the controls remap, played
    /// from scene 0 through the main menu's options as a guest without a connection.
    /// </summary>
    public class OptionsTests : IDisposable
    {
        /// <summary>
        /// Each test instance builds its own host and disposes it in Dispose.
        /// </summary>
        private readonly ScoreHost _host = new ScoreHost();

        public OptionsTests()
        {
            // No server: the menu is reached as a guest.
            _host.Offline();
        }

        public void Dispose()
        {
            _host.Dispose();
        }

        #region Options

        [Fact]
        public void SpanishRetextsTheMenuAtOnceIsSavedAndTheNextStartIsInSpanish()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                ToOptions(run);

                // Picking Spanish retexts the visible menu at once, with no Apply click, and
                // writes Language 1 to settings.json.
                var screen = run.Play("click LanguageMobileDropdown", "click Item 1: Spanish", "screen");

                Assert.Contains("OptionsBtnText: OPCIONES", screen);
                Assert.Contains("SettingsTitle: AJUSTES", screen);
                Assert.Contains("OptionsBackText: VOLVER", screen);
                Assert.Equal(1, Settings(dataPath).GetProperty("Language").GetInt32());
                Assert.DoesNotContain("Error:", run.Output);
            }

            // A second run on the same folder starts in Spanish: the play button and the guest
            // name are translated, and the game manager's language index is 1.
            using var next = new GameRun(dataPath);
            var menu = next.Play("wait 0.5", "tap", "wait 0.5", "tap", "wait 1", "screen");
            Assert.Contains("PlayBtnText: JUGAR", menu);
            Assert.Contains("Username: INVITADO", menu);
            Assert.Equal(1, GameObject.Find("_gamemanager").GetComponent<GameManager>().CurrentActiveLanguage);
        }

        [Fact]
        public void VolumeStepsReachAudioManagerAndTheSoundsAndLastToTheNextStart()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                ToOptions(run);
                var audioManager = GameObject.Find("_gamemanager").GetComponent<AudioManager>();

                // The pointer over the music row chooses it; left and right move it by a tenth.
                PointAt(run, 540);
                // Two steps down leave music at 0.8, so music starts from 1.0 with steps of a
                // tenth. The third argument is the precision of the compare.
                run.Play("press MenuLeft", "wait 0.1", "press MenuLeft", "wait 0.1");
                Assert.Equal(0.8f, audioManager.MusicVolume, 3);
                Assert.Equal(0.8f, GameObject.Find("MusicSlider").GetComponent<Slider>().value, 3);

                // Height 324 selects the effects row. Three steps take SFX from 1.0 to 0.7 and
                // leave music at 0.8.
                PointAt(run, 324);
                run.Play("press MenuLeft", "wait 0.1", "press MenuLeft", "wait 0.1", "press MenuLeft", "wait 0.1");
                Assert.Equal(0.7f, audioManager.SfxVolume, 3);
                Assert.Equal(0.8f, audioManager.MusicVolume, 3);

                // A sound played after the change plays at that volume.
                run.Play("click ApplyOptionsBtn", "wait 0.1");
                // The volume is read from the first AudioSource under the Option_Click group of
                // MasterAudio.
                Assert.Equal(0.7f, SoundVolume("Option_Click"), 3);
                Assert.DoesNotContain("Error:", run.Output);
            }

            // The next run on the same folder has both volumes back within half a second.
            using var next = new GameRun(dataPath);
            next.Play("wait 0.5");
            Assert.Equal(0.8f, GameObject.Find("_gamemanager").GetComponent<AudioManager>().MusicVolume, 3);
            Assert.Equal(0.7f, GameObject.Find("_gamemanager").GetComponent<AudioManager>().SfxVolume, 3);
        }

        [Fact]
        public void AfterARowTookThePointerTouchesStillWorkTheButtonsAndResetTheIdleTimer()
        {
            using var run = new GameRun();
            ToOptions(run);
            // The pointer is left on the music row before the buttons are tried by touch.
            PointAt(run, 540);

            run.Play("click OptionsBackBtn", "wait 1");
            Assert.Null(GameObject.Find("OptionsWindow"));

            // Play leads a player who has not synched to the sync screen: a touch on its menu side
            // (which starts the sync clip after its delay), then Exit goes back.
            Assert.Contains("Loaded scene SynchronizeSound", run.Play("click PlayBtn", "wait 3"));
            run.Play("wait 1", "click MenuDarkArea", "wait 1.5");
            Assert.Contains("Loaded scene MainMenu", run.Play("click ExitButton", "wait 3"));

            // A touch on a button is input: 45 s without any only counts from it.
            run.Play("wait 40", "click OptionsBtn", "wait 10");
            // 40 s plus 10 s is past the 45 s idle limit, so still being on MainMenu shows that
            // the options click restarted the count.
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void TheOptionsButtonsShownAndHiddenGoSilentWithTheOthersWhenTheGameStarts()
        {
            using var run = new GameRun();
            ToOptions(run);
            run.Play("click OptionsBackBtn", "wait 1");
            // The true argument also finds inactive objects, and Single fails unless exactly one
            // sound effect is named CreditsBtn.
            var credits = UnityEngine.Object.FindObjectsOfType<Audio_SFX.SoundEffect>(true).Single(s => s.name == "CreditsBtn");

            run.Play("click PlayBtn", "wait 0.5");

            // After Play is clicked, this hidden button's sound effect must be inactive like the
            // others.
            Assert.False(credits.IsActive);
        }

        [Fact]
        public void FullscreenIsSavedInSettingsJsonAndTheNextStartAppliesIt()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                ToOptions(run);
                // Fullscreen starts switched on.
                Assert.True(GameObject.Find("FullscreenToggle").GetComponent<Toggle>().isOn);

                // Height 108 selects the fullscreen row, and the click turns fullscreen off.
                PointAt(run, 108);
                run.Play("click FullscreenBtn", "wait 0.1");

                var settings = Settings(dataPath);
                Assert.False(settings.GetProperty("Fullscreen").GetBoolean());
                // The touch build keeps the stored screen size.
                Assert.Equal(1920, settings.GetProperty("Width").GetInt32());
                Assert.False(Screen.fullScreen);
            }

            // On the next start both the screen and the referenced toggle come up windowed.
            using var next = new GameRun(dataPath);
            next.Play("wait 0.5");
            Assert.False(Screen.fullScreen);
            Assert.False(GameObject.Find("Referencer").GetComponent<ObjectReference>().FullscrenToggle.isOn);
        }

        [Fact]
        public void AResolutionPickedOnTheTouchBuildSavesTheSettingsButKeepsTheScreenSize()
        {
            using var run = new GameRun();
            ToMenu(run);
            // The options window is opened in code here, as ToControls does, and not through the
            // touch menu's button.
            UnityEngine.Object.FindObjectOfType<OptionsManager>().OpenWindow();

            run.Play("wait 0.5", "click ResolutionDropdown", "click Item 0: 1280 x 720", "wait 0.1");

            // ScaleManager records the picked resolution, while the saved width and the screen
            // stay at 1920.
            Assert.Equal("1280 x 720", UnityEngine.Object.FindObjectOfType<ScaleManager>().CurrentResolution);
            Assert.Equal(1920, Settings(run.DataPath).GetProperty("Width").GetInt32());
            Assert.Equal(1920, Screen.width);
            Assert.DoesNotContain("Error:", run.Output);
        }

        #endregion

        #region Controls remap

        [Fact]
        public void TheNextKeyBecomesTheBindingTheDuplicateSwapsAndApplyKeepsIt()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                ToControls(run);
                Assert.Equal("Space", Text("MainAttackBtn", "KeyText"));

                // A click on the binding starts listening, and the next key, X, becomes the
                // binding.
                run.Play("click MainAttackBtn", "wait 0.1", "key X", "wait 0.6");

                // Action 0 had Space and action 11 had X. Giving X to action 0 hands Space to
                // action 11, so no two actions share a key.
                Assert.Equal(KeyCode.X, Binding(0));
                Assert.Equal(KeyCode.Space, Binding(11));
                Assert.Equal("X", Text("MainAttackBtn", "KeyText"));
                // The glyph follows the key, and the sprite is named by the lowercase key.
                Assert.Equal("x", Glyph("MainAttackBtn"));
                Assert.Equal("space", Glyph("DualAttackBtn"));
                // Apply is enabled while a change is pending and disabled once the change is
                // applied.
                Assert.True(GameObject.Find("ControlsApplyBtn").GetComponent<Button>().interactable);

                run.Play("click ControlsApplyBtn", "wait 0.1");
                Assert.False(GameObject.Find("ControlsApplyBtn").GetComponent<Button>().interactable);
                Assert.DoesNotContain("Error:", run.Output);
            }

            // Applied bindings survive a restart on the same folder.
            using var next = new GameRun(dataPath);
            next.Play("wait 0.5");
            Assert.Equal(KeyCode.X, Binding(0));
            Assert.Equal(KeyCode.Space, Binding(11));
        }

        [Fact]
        public void ResetBringsTheBindingsAndGlyphsBack()
        {
            using var run = new GameRun();
            ToControls(run);

            // Pause is action 3 with P. Mapping X to it moves P to action 11, whose X it took.
            run.Play("click PauseMapBtn", "wait 0.1", "key X", "wait 0.6");
            Assert.Equal(KeyCode.X, Binding(3));
            Assert.Equal(KeyCode.P, Binding(11));
            // A swap is still a pending change: Apply stays on.
            Assert.True(GameObject.Find("ControlsApplyBtn").GetComponent<Button>().interactable);

            // A key hid the pointer: a touch shows it again before the next button takes a touch.
            run.Play("tap 100 100", "click ControlsResetBtn", "wait 0.1");

            // Reset gives P back to action 3 and X back to action 11, along with their texts and
            // glyphs.
            Assert.Equal(KeyCode.P, Binding(3));
            Assert.Equal(KeyCode.X, Binding(11));
            Assert.Equal("P", Text("PauseMapBtn", "KeyText"));
            Assert.Equal("p", Glyph("PauseMapBtn"));
            Assert.Equal("x", Glyph("DualAttackBtn"));
            Assert.DoesNotContain("Error:", run.Output);
        }

        [Fact]
        public void AButtonRemappedJustBeforeThePanelClosedRemapsAgainOnceItOpens()
        {
            using var run = new GameRun();
            ToControls(run);
            // The panel is closed only 0.1 s after the key, sooner than the 0.6 s the other remaps
            // wait, and is then opened again.
            run.Play("click MainAttackBtn", "wait 0.1", "key X", "wait 0.1", "tap 100 100", "click ControlsBackBtn",
                "wait 0.5", "click ControlsBtn", "wait 0.5");

            run.Play("click MainAttackBtn", "wait 0.1", "key Z", "wait 0.6");

            // A remap of the same button after reopening still takes effect.
            Assert.Equal(KeyCode.Z, Binding(0));
        }

        [Fact]
        public void BackClosesTheControlsPanelButIsTakenAsTheKeyWhileListening()
        {
            using var run = new GameRun();
            ToControls(run);

            // While listening, Escape is taken as the new key for action 11, and the panel stays
            // open.
            run.Play("click DualAttackBtn", "wait 0.1", "key Escape", "wait 0.6");
            Assert.Equal(KeyCode.Escape, Binding(11));
            Assert.True(GameObject.Find("ControlsPanel") != null);

            // Once listening has ended, Back closes the panel and leaves the desktop options
            // window active.
            run.Play("tap 100 100", "click ControlsBackBtn", "wait 0.5");
            Assert.Null(GameObject.Find("ControlsPanel"));
            Assert.True(GameObject.Find("DesktopOptionsWindow").activeSelf);
        }

        #endregion

        #region Helpers

        //Skips the logo and the notice and enters as a guest
        private static void ToMenu(GameRun run)
        {
            // These are the same steps as ToGuestMenu in the credits tests.
            run.Play("wait 0.5", "tap", "wait 0.5", "tap", "wait 1", "click GuestBtn", "wait 1");
        }

        //The menu, then the options window the touch menu opens
        private static void ToOptions(GameRun run)
        {
            ToMenu(run);
            run.Play("click OptionsBtn", "wait 0.5");
        }

        //Brings the pointer over the option row at that screen height, which chooses the row; a
        //key first, as InputHandler's mouse detection (kept across runs) may hold on to the
        //keyboard through taps alone
        private static void PointAt(GameRun run, int y)
        {
            // The tap at 100,100 shows the pointer again after the key. The tap at x 960 then
            // lands on the row.
            run.Play("key F1", "tap 100 100", "tap 960 " + y);
        }

        //The desktop options window (the one SelectOptionsWindow opens off touch), then its
        //controls panel
        private static void ToControls(GameRun run)
        {
            ToMenu(run);
            UnityEngine.Object.FindObjectOfType<OptionsManager>().OpenWindow();
            // The waits let the window open and then the controls panel appear before anything
            // reads them.
            run.Play("wait 0.5", "click ControlsBtn", "wait 0.5");
        }

        private static JsonElement Settings(string dataPath)
        {
            // settings.json is read fresh on each call, so an assert sees what was last written.
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(dataPath, "settings.json"))).RootElement;
        }

        private static float SoundVolume(string group)
        {
            // Takes the first AudioSource found under the named group child of MasterAudio.
            return GameObject.Find("MasterAudio").transform.Find(group).GetComponentInChildren<AudioSource>().volume;
        }

        private static KeyCode Binding(int actionId)
        {
            // Reads player 0's first keyboard button map for the action id from Rewired's live
            // maps, so the value reflects remaps and resets.
            return ReInput.players.GetPlayer(0).controllers.maps
                .GetFirstButtonMapWithAction(ControllerType.Keyboard, actionId, true).keyCode;
        }

        private static string Text(string button, string child)
        {
            // Reads the text of the named child under the button.
            return GameObject.Find(button).transform.Find(child).GetComponent<TextMeshProUGUI>().text;
        }

        private static string Glyph(string button)
        {
            // The glyph is the sprite name of the button's KeySprite image.
            return GameObject.Find(button).transform.Find("KeySprite").GetComponent<Image>().sprite.name;
        }

        #endregion
    }
}
