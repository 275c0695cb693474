/*
 * Plays, pauses and stops the music for the current theme and runs the visuals tied to its start.
 * ThemeInitialLoad copies ActiveSong from NextTheme and preloads that theme's music player muted.
 * InitThemeStart later resets, unmutes and plays it, enables the metronome after PlayersDelay and
 * shows the theme name. Song and game endings stop the player and playlist, and MusicPause follows
 * the GameManager pause state. The ThemeReferencer lists are indexed by the cached _activeSong, so
 * ThemeInitialLoad must refresh it before a new theme starts.
 */
using System.Collections;
using core;
using core.configs;
using static core.configs.Names;
using core.utilities;
using DG.Tweening;
using Game;
using UnityEngine.SceneManagement;
using Koreographer;
using Plugins.core;
using Radar;
using Settings = core.configs.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Music
{
    public class ThemeManager : MonoBehaviour
    {
        public bool ThemeOngoing;

        public CompassMovement CompassMovement;
        public CompassModifier CompassModifier;

        public RhythmEnemyController RhythmEnemyController;
        public NextTheme NextTheme;

        public TextMeshProUGUI Countdown;
        public TextMeshProUGUI ThemeName;
        public Image ThemeNameBg;

        public tk2dSprite ConeSprite;
        public tk2dSprite LineSprite;

        public float PlayersDelay;

        public BoxCollider2D MetronomeCollider;
        public bool SongEnded;

        private GameManager _gameManager;
        private SongManager _songManager;
        private VfxAnimationsPlayer _vfxManager;
        private float _currentCounterTime;

        private const float ThemeNameAppearTime = 2f;
        private const float ThemeNameDissapearTime = 5f;

        private int _activeSong;
        private int _resets;

        private bool _initialDelay;

        private float _countTime;

        private ObjectReference _objectReference;
        private ThemeReferencer _themeReferencer;

        private void Awake()
        {
            EventDispatcher.MusicPauseEvent += MusicPause;
            EventDispatcher.SongEndedEvent += EndSong;
            // Both song and game endings go to EndSong, so either one stops the current theme's
            // playback.
            EventDispatcher.GameEndedEvent += EndSong;
            EventDispatcher.ShowCountdownEvent += ShowCountdown;

            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void Start()
        {
            GetReferencers();
            PlayersDelay = Settings.GetPlayersDelay();
            StartThemeManager();
        }

        public void StartThemeManager()
        {
            ThemeInitialLoad();
            // The compass starts one second after the theme is preloaded, measured with Time.time
            // so it follows scaled game time.
            StartCoroutine(CallCompassMovement());
        }

        private IEnumerator CallCompassMovement()
        {
            var startTime = Time.time;
            while (Time.time < startTime + 1f) yield return null;

            CompassMovement.StartCompassMovement();
        }

        private void GetReferencers()
        {
            _vfxManager = Finder.FindVfxManager();
            _gameManager = Finder.FindGameManager();
            _songManager = Finder.FindSongManager();
            _objectReference = Finder.FindObjectReference();
            _themeReferencer = Finder.FindThemeReferencer();
        }

        private void OnDestroy()
        {
            EventDispatcher.MusicPauseEvent -= MusicPause;
            EventDispatcher.SongEndedEvent -= EndSong;
            EventDispatcher.ShowCountdownEvent -= ShowCountdown;
            EventDispatcher.GameEndedEvent -= EndSong;

            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        public void ThemeInitialLoad()
        {
            // Logs the previous index, since _activeSong is updated only on the next line.
            Debug.Log("Theme initial load " + _activeSong);

            _activeSong = NextTheme.ActiveSong;

            // The playlist is muted and the Koreography loaded from position 0, so the theme is
            // ready but silent until StartSong unmutes and plays it.
            _themeReferencer.Playlists[_activeSong].MutePlaylist();
            _themeReferencer.MusicPlayers[_activeSong].LoadSong(_themeReferencer.KoreographyThemes[_activeSong], 0,
                true);
        }

        private void ThemeReset()
        {
            Debug.Log("Stopping theme " + _activeSong);

            _themeReferencer.MusicPlayers[_activeSong].Stop();
            _themeReferencer.Playlists[_activeSong].StopPlaylist(false);
        }

        /*
     * Some of the theme settings are modifying because
     * if the focus changes to something different than the game,
     *  the game is paused (also if this happens, the audio stops). */
        private void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
        {
            // The reference is looked up here if Start has not filled it yet.
            if (_gameManager == null)
                _gameManager = FindObjectOfType<GameManager>();

            var currentFocus = _gameManager.HasFocus();

            if (currentFocus) return;

            // Set Focus
            _gameManager.SetFocus(currentFocus);
            _gameManager.SetPause(!currentFocus);
        }

        private void EndSong()
        {
            Debug.Log("END SONG --- Theme Manager");

            SongEnded = true;
            _resets++;
            ThemeReset();
        }

        private void MusicPause()
        {
            // Ignored until SynchMetronome marks the theme as ongoing.
            if (!ThemeOngoing) return;

            // There are three cases. Paused with a pause menu present pauses the player, or stops
            // it if the game or song has finished. Unpaused resumes play. Paused without a pause
            // menu stops both player and playlist.
            if (_gameManager.OnPause && _objectReference.PauseMenu)
            {
                if (_gameManager.OnFinishedGame || _gameManager.OnFinishedSong)
                {
                    _themeReferencer.MusicPlayers[_activeSong].Stop();
                    _themeReferencer.Playlists[_activeSong].StopPlaylist(false);
                    return;
                }

                _songManager.SongPlaying = false;
                _themeReferencer.MusicPlayers[_activeSong].Pause();
            }
            else if (!_gameManager.OnPause)
            {
                _songManager.SongPlaying = true;
                _themeReferencer.MusicPlayers[_activeSong].Play();
            }
            else
            {
                _themeReferencer.MusicPlayers[_activeSong].Stop();
                _themeReferencer.Playlists[_activeSong].StopPlaylist(false);
            }
        }

        public void InitThemeStart()
        {
            CompassMovement.ConeAppear();
            LaunchSongSettingsAndBegin();

            // Set after the song is launched; ShowCountdown uses it as the duration of each
            // countdown shrink.
            _countTime = (float) RhythmEnemyController.GetSubCompassLength();
        }

        private void LaunchSongSettingsAndBegin()
        {
            EventDispatcher.OnSongStarted();
            // Stops any earlier playback of this index first, so the IsPlaying guard in StartSong
            // does not skip the restart.
            ThemeReset();

            StartCoroutine(SynchMetronome());

            if (!NextTheme.IsFinalThemeTransition)
                StartCoroutine(ShowThemeName());

            StartSong();
        }

        private IEnumerator SynchMetronome()
        {
            var startTime = Time.time;
            while (Time.time < startTime + PlayersDelay) yield return null;

            // The metronome and radar spin start only after PlayersDelay seconds, so the player's
            // configured delay offsets them from the music.
            MetronomeCollider.enabled = true;
            ThemeOngoing = true;

            CompassMovement.SetupRadarAndStartRotation(RhythmEnemyController.GetRadarSpin());
        }

        private void StartSong()
        {
            if (_themeReferencer.MusicPlayers[_activeSong].IsPlaying)
            {
                Debug.Log("theme is ALREADY playing");
                return;
            }

            Debug.Log("--------- Starting song " + _activeSong);

            // Themes 11 and above share the DS4 colour at index 11.
            DualShockLightManager.SetDS4Light(_activeSong >= 11
                ? Colors.DS4Colors.SongsColors[11]
                : Colors.DS4Colors.SongsColors[_activeSong]);

            _initialDelay = true;

            // Timing starts and the playlist unmutes just before the player plays, so they begin
            // together.
            CompassModifier.StartTiming();
            _themeReferencer.Playlists[_activeSong].UnmutePlaylist();
            _songManager.SongPlaying = true;
            _themeReferencer.MusicPlayers[_activeSong].Play();

            HandleFx();
        }

        private void HandleFx()
        {
            if (_gameManager.OnScene == "Tutorial") return;

            // Theme 12 only leaves VFX standby and keeps the current animations and cone colour.
            if (_activeSong == 12)
            {
                _vfxManager.ManageStandby(false);

                return;
            }

            _vfxManager.StopAnimations();
            _vfxManager.LaunchAnimations(_activeSong);
            UpdateConeColor();
        }

        private void UpdateConeColor()
        {
            // The skin value is parsed as an HTML colour string, and both cone sprites tween to it
            // over one second.
            ColorUtility.TryParseHtmlString(
                Colors.ConeSkins.GetSkinValue(Colors.ConeSkins.ConeSkinBase + _vfxManager.GetCurrentSkinIndex()), out Color newColor);

            ConeSprite.DOColor(newColor, 1f);
            LineSprite.DOColor(newColor, 1f);
        }

        private void ShowCountdown(int count)
        {
            // A count of 0 hides the text and plays no countdown sound, but the number still
            // animates.
            Countdown.color = count == 0 ? Colors.Transparent : Colors.LightWhite;
            AnimateCounter(count, _countTime);
        }

        private void AnimateCounter(int count, float countTime)
        {
            if (count >= 1)
            {
                AudioHelper.LaunchTheme("Sonar_Countdown");
            }

            Countdown.text = count.ToString();
            // The text shrinks linearly to size 135 over countTime, then snaps back to 210 for the
            // next count.
            Countdown.DOFontSize(135f, countTime).SetEase(Ease.Linear)
                .OnComplete(ResetCounter);
        }

        private void ResetCounter()
        {
            Countdown.fontSize = 210f;
        }

        private IEnumerator ShowThemeName()
        {
            if (_gameManager.OnScene == "Tutorial") yield break;

            if (_activeSong == 12) yield break;

            ThemeName.text = GetThemeText();

            // Timeline from launch: wait 2 s and fade in over 1.5 s, then HideThemeName waits 5 s
            // more and fades out over 1.5 s, so the name is gone about 8.5 s in.
            var startTime = Time.time;
            while (Time.time < startTime + ThemeNameAppearTime) yield return null;

            ThemeName.DOFade(1, 1.5f);
            ThemeNameBg.DOFade(1, 1.5f);

            StartCoroutine(HideThemeName());
        }

        public string GetThemeText()
        {
            // Keys are one-based, so ActiveSong 0 looks up "Theme1".
            var themeIndex = NextTheme.ActiveSong + 1;
            var themeNameKey = "Theme" + themeIndex;
            return ThemeNames.GetThemeTitle(themeNameKey);
        }

        private IEnumerator HideThemeName()
        {
            var startTime = Time.time;
            while (Time.time < startTime + ThemeNameDissapearTime) yield return null;

            ThemeName.DOFade(0, 1.5f);
            ThemeNameBg.DOFade(0, 1.5f);
        }
    }
}
