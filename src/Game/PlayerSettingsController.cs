/*
 * Keeps the player's display and language settings: it builds option lists from Unity's quality
 * names, the screen's resolutions and a fixed set of languages, loads saved options from a JSON
 * file (or defaults from the current screen), and writes them back on save. Dropdowns and the
 * fullscreen toggle are reached through the `ObjectReference` found by `Finder`, and are filled
 * only in the "_preload", "MainMenu" and "LoadScreen" scenes. Loading an existing file and saving
 * both start `SetSettings`, which applies the resolution and writes the language into
 * `GameManager`, so `_gameManager` must be found before `LoadOptions` runs. `StartSettings` is the
 * entry point that refreshes everything and fills the UI.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using core;
using core.configs;
using core.utilities;
using Plugins.core;
using Game.UI;

namespace Game
{
    public class PlayerSettingsController : MonoBehaviour
    {
        /// <summary>
        /// Called by `ChangeLanguage` to switch the active language, so it must be set before that
        /// method is used.
        /// </summary>
        public LocalizationReader LocalizationReader;

        public List<string> LanguageOptions { get; private set; }
        public List<string> QualityOptions { get; private set; }
        public List<Resolution> Resolutions { get; private set; }
        /// <summary>
        /// The options last loaded from disk or last saved; `SaveSettings` replaces it, and the
        /// touch path of `ApplySettings` reuses its quality and size.
        /// </summary>
        public UserGameOptions UserOptions { get; private set; }

        private ObjectReference _objectReference;

        /// <summary>
        /// Resolutions with repeated sizes removed, kept in dropdown order so that
        /// `ResolutionDropdown.value` indexes straight into this list in `ApplySettings`.
        /// </summary>
        private readonly List<Resolution> _filteredResolutions = new List<Resolution>();

        private GameManager _gameManager;

        /// <summary>
        /// The fullscreen choice to be saved; set by the toggle via `ClickFullscreen`, by
        /// `SetFullscreenMode` and by `SetSettings`, and read only by `ApplySettings`.
        /// </summary>
        private bool _isFullscreen;

        private void Awake()
        {
            SetListOptions();
        }

        /// <summary>
        /// True only for the three menu and loader scenes, the only scenes where this class fills
        /// the dropdowns and the toggle.
        /// </summary>
        private bool IsPreSceen()
        {
            return
                _gameManager.OnScene == "_preload" ||
                _gameManager.OnScene == "MainMenu" ||
                _gameManager.OnScene == "LoadScreen";
        }

        private void SetListOptions()
        {
            _objectReference = Finder.FindObjectReference();
            // Found before `LoadOptions` runs, because when a settings file exists `LoadOptions`
            // starts `SetSettings`, which runs at once up to its first yield and writes
            // `_gameManager.CurrentActiveLanguage`.
            _gameManager = FindObjectOfType<GameManager>();
            LanguageOptions = new List<string>();
            // The list position matches the quality level, so a dropdown value or
            // `UserOptions.Quality` works as a level index.
            QualityOptions = new List<string>(QualitySettings.names);
            Resolutions = new List<Resolution>(Screen.resolutions);
            UserOptions = LoadOptions();
        }

        /// <summary>
        /// Runs `SetListOptions` again, so the options are reloaded from disk and any saved file is
        /// reapplied before the dropdowns are filled.
        /// </summary>
        public void StartSettings()
        {
            SetListOptions();
            StartLanguageSettings();
            if (IsPreSceen())
            {
                SetResolutionData();
                SetFullscreenMode();
            }
        }

        private void StartLanguageSettings()
        {
            BuildListLanguages();
            if (IsPreSceen())
            {
                SetLanguageData();
            }
        }

        /// <summary>
        /// The order here sets the index of each language: a dropdown value or a stored `Language`
        /// of 0 selects the english entry and 10 selects portuguese.
        /// </summary>
        private void BuildListLanguages()
        {
            List<string> languages = new List<string>();
            languages.Add(LocalizationManager.DictionaryLanguages["english"]);
            languages.Add(LocalizationManager.DictionaryLanguages["spanish"]);
            languages.Add(LocalizationManager.DictionaryLanguages["french"]);
            languages.Add(LocalizationManager.DictionaryLanguages["german"]);
            languages.Add(LocalizationManager.DictionaryLanguages["italian"]);
            languages.Add(LocalizationManager.DictionaryLanguages["russian"]);
            languages.Add(LocalizationManager.DictionaryLanguages["chinese"]);
            languages.Add(LocalizationManager.DictionaryLanguages["japanese"]);
            languages.Add(LocalizationManager.DictionaryLanguages["korean"]);
            languages.Add(LocalizationManager.DictionaryLanguages["polish"]);
            languages.Add(LocalizationManager.DictionaryLanguages["portuguese"]);
            // Clears the old list in place before the property takes the new one, so any caller
            // still holding the previous list sees it empty.
            LanguageOptions.Clear();
            LanguageOptions = languages;
            if (IsPreSceen())
            {
                if (_objectReference == null)
                {
                    _objectReference = Finder.FindObjectReference();
                }
                // The null-conditional calls skip this step when the scene has no desktop language
                // dropdown.
                _objectReference.LanguageDropdown?.ClearOptions();
                _objectReference.LanguageDropdown?.AddOptions(LanguageOptions);
            }
        }

        /// <summary>
        /// Both dropdowns must exist even though only one is filled. The touch interface gets the
        /// mobile dropdown, any other interface gets the desktop one, and each is set to the saved
        /// language index.
        /// </summary>
        private void SetLanguageData()
        {
            if (_objectReference.LanguageDropdown == null ||
                _objectReference.LanguageMobileDropdown == null)
                return;

            if (PlatformUtils.IsTouchInterface)
            {
                _objectReference.LanguageMobileDropdown.ClearOptions();
                _objectReference.LanguageMobileDropdown.AddOptions(LanguageOptions);
                _objectReference.LanguageMobileDropdown.value = UserOptions.Language;
            }
            else
            {
                _objectReference.LanguageDropdown.ClearOptions();
                _objectReference.LanguageDropdown.AddOptions(LanguageOptions);
                _objectReference.LanguageDropdown.value = UserOptions.Language;
            }
        }

        private void SetQualityData()
        {
            _objectReference.QualityDropdown.ClearOptions();
            _objectReference.QualityDropdown.AddOptions(QualityOptions);
            _objectReference.QualityDropdown.value = UserOptions.Quality;
        }

        /// <summary>
        /// Drops an entry whose size matches the one just before it, e.g. 1920x1080 at 60 Hz
        /// followed by 1920x1080 at 144 Hz. Given those two and then 2560x1440, the texts are "1920
        /// x 1080" and "2560 x 1440". A saved size of 2560x1440 makes index 1 active, and with no
        /// match the value stays -1.
        /// </summary>
        private void SetResolutionData()
        {
            List<string> supportedResolutionText = new List<string>();
            int lastHeight = -1;
            int lastWidth = -1;
            int resoutionIndex = 0;
            int resoutionActive = -1;

            foreach (Resolution item in Resolutions)
            {
                if (lastWidth != item.width || lastHeight != item.height)
                {
                    string resolutionText = $"{item.width} x {item.height}";
                    supportedResolutionText.Add(resolutionText);
                    lastHeight = item.height;
                    lastWidth = item.width;
                    if (lastHeight == UserOptions.Height && lastWidth == UserOptions.Width)
                    {
                        resoutionActive = resoutionIndex;
                    }
                    _filteredResolutions.Add(item);

                    resoutionIndex++;
                }
            }
            // The filtered list has already been built, so it is filled even when the scene has no
            // resolution dropdown.
            if (_objectReference.ResolutionDropdown == null)
            {
                return;
            }
            _objectReference.ResolutionDropdown.ClearOptions();
            _objectReference.ResolutionDropdown.AddOptions(supportedResolutionText);
            _objectReference.ResolutionDropdown.value = resoutionActive;
        }

        private void SetFullscreenMode()
        {
            if (_objectReference.FullscrenToggle == null)
            {
                return;
            }
            _isFullscreen = UserOptions.Fullscreen;
            _objectReference.FullscrenToggle.isOn = UserOptions.Fullscreen;
        }

        /// <summary>
        /// With no file, defaults come from the current quality level and screen size with language
        /// 0, and nothing is applied. With a file, the parsed options are applied at once through
        /// `SetSettings` before they are returned.
        /// </summary>
        private UserGameOptions LoadOptions()
        {
            string filePath = Path.Combine(PlatformPath.GetPersistentPath(), Saves.SETTINGS_FILE);
            if (!File.Exists(filePath))
            {
                UserGameOptions defaultOptions = new UserGameOptions();
                defaultOptions.Quality = QualitySettings.GetQualityLevel();
                defaultOptions.Fullscreen = Screen.fullScreen;
                defaultOptions.Height = Screen.height;
                defaultOptions.Width = Screen.width;
                defaultOptions.Language = 0;
                return defaultOptions;
            }
            string contents = File.ReadAllText(filePath);
            UserGameOptions options = JsonUtility.FromJson<UserGameOptions>(contents);
            StopCoroutine(SetSettings(options));
            StartCoroutine(SetSettings(options));
            return options;
        }

        /// <summary>
        /// On touch interfaces the saved quality and size are kept. Otherwise both are read from
        /// the dropdown indices, and the chosen size is also stored in `PlayerPrefs` as text such
        /// as "1920 x 1080".
        /// </summary>
        public void ApplySettings()
        {
            // The language in use: ChangeLanguage sets it, and the dropdowns may not hold it (touch
            // fills LanguageMobileDropdown, and ChangeLanguage rebuilds LanguageDropdown's options).
            int language = _gameManager.CurrentActiveLanguage;
            if (PlatformUtils.IsTouchInterface)
            {
                SaveSettings(UserOptions.Quality, UserOptions.Width, UserOptions.Height, _isFullscreen, language);
            }
            else
            {
                // Valid because `_filteredResolutions` and the dropdown options were built in the
                // same loop in the same order.
                Resolution resolution = _filteredResolutions[_objectReference.ResolutionDropdown.value];
                PlayerPrefs.SetString("resolution", resolution.width + " x " + resolution.height);
                int quality = _objectReference.QualityDropdown.value;
                SaveSettings(quality, resolution.width, resolution.height, _isFullscreen, language);
            }
        }

        /// <summary>
        /// Takes effect at once in `GameManager` and the reader, but reaches the file only when
        /// `ApplySettings` reads `CurrentActiveLanguage` and saves it.
        /// </summary>
        public void ChangeLanguage(int userValue)
        {
            if (_gameManager == null)
            {
                _gameManager = Finder.FindGameManager();
            }
            _gameManager.CurrentActiveLanguage = userValue;
            LocalizationReader.SetLanguage(userValue);
            BuildListLanguages();
        }

        /// <summary>
        /// Only records the choice; the screen mode changes when `ApplySettings` saves it.
        /// </summary>
        public void ClickFullscreen(bool userValue)
        {
            _isFullscreen = userValue;
        }

        /// <summary>
        /// Serializes the values to JSON and replaces any existing file in the persistent path,
        /// creating the directory when needed. It then applies the values through `SetSettings` and
        /// makes them the current `UserOptions`.
        /// </summary>
        public void SaveSettings(int quality, int width, int height, bool fullscreen, int language)
        {
            UserGameOptions options = new UserGameOptions();
            options.Quality = quality;
            options.Fullscreen = fullscreen;
            options.Height = height;
            options.Width = width;
            options.Language = language;
            string path = PlatformPath.GetPersistentPath();
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string fileSettingsPath = Path.Combine(path, Saves.SETTINGS_FILE);
            if (File.Exists(fileSettingsPath))
            {
                File.Delete(fileSettingsPath);
            }
            File.WriteAllText(fileSettingsPath, JsonUtility.ToJson(options));
            StopCoroutine(SetSettings(options));
            StartCoroutine(SetSettings(options));
            UserOptions = options;
        }

        /// <summary>
        /// A null argument falls back to the monitor's current resolution in fullscreen and leaves
        /// the language untouched. When started with `StartCoroutine`, everything before the yield
        /// runs at once, inside the caller.
        /// </summary>
        private IEnumerator SetSettings(UserGameOptions settings)
        {
            if (settings != null)
            {
                Screen.SetResolution(settings.Width, settings.Height, settings.Fullscreen);
                _isFullscreen = settings.Fullscreen;
            }
            else
            {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
                _isFullscreen = true;
            }
            if (settings != null)
            {
                _gameManager.CurrentActiveLanguage = settings.Language;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
