/*
 * Sets a TextMeshPro label's text and font for the current language. UpdateLocalValue first has
 * UpdateFont choose the font asset, spacing and material from the game manager by language number.
 * It then restyles the score labels and looks the key up in the localization dictionary. A few
 * keys get special text: platform-specific sync titles on touch devices, a port line whose word
 * order depends on the language, and a Twitter button that switches between connect and unlink.
 * Danger-tagged labels get their own glow material copy instead of the shared font material.
 */
using Menus;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Game.UI;
using core.utilities;
using core;

namespace Game.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class Localize : MonoBehaviour
    {
        /// <summary>
        /// Dictionary key for the text. An empty key stops all updates, and "none" keeps the
        /// label's text while still updating its font.
        /// </summary>
        public string Key;
        public bool MainMenu;
        public bool DangerTag;
        public bool SpreeTag;
        public bool IsBold;
        /// <summary>
        /// Character spacing used for Latin fonts and for danger tags; the other language branches
        /// set spacing to 0.
        /// </summary>
        public float InitialSpacing = 8;
        public bool Active = true;
        private TMP_FontAsset _initialFont;
        private TMP_Text _textMesh;
        private GameManager _gameManager;
        private string _textToShow;
        private bool _initialFontSaved;
        private Material _fontMaterial;
        private Material _outlineMaterial;
        /// <summary>
        /// Caches the label and game manager and records the starting font; UpdateFont calls this
        /// again if it runs before Awake has.
        /// </summary>
        private void Awake()
        {
            _textMesh = GetComponent<TextMeshProUGUI>();
            _gameManager = Finder.FindGameManager();
            _initialFont = _textMesh.font;
            _initialFontSaved = true;
        }

        //Get the localization value by key from the dictionary and change the text with the value
        public void UpdateLocalValue()
        {
            if (string.IsNullOrEmpty(Key) || !Active) 
                return;

            // Font and outline are set before the text so the "none" key and the early-returning
            // sync titles still get them. The outline must come after UpdateFont, which would
            // otherwise put the shared font material back over the outline copy.
            UpdateFont(); //update the font of the lable
            UpdateScoreOutline();

            if(Key == "none")
                return;

            // On touch devices both sync titles are swapped for their mobile text; on other
            // platforms they fall through to the normal lookup.
            if (Key == "synchFirstTitlePc" || Key == "synchScndTitlePc")
            {
                if (PlatformUtils.IsTouchInterface)
                {
                    SynchMobileDifference();
                    return;
                }
            }

            if (Key == "port")
            {
                // Language 5 puts the localized word before the platform names, and other
                // languages put it after. For a value X this gives "X Android & iOS " versus "
                // Android & iOS X".
                if (_gameManager.CurrentActiveLanguage == 5)
					_textToShow = LocalizationManager.DictionaryLanguages[Key] + " Android & iOS ";
				else
					_textToShow = " Android & iOS " + LocalizationManager.DictionaryLanguages[Key];
            }
            else if(Key == "twitterConnect"){
                // GetInt returns 0 when the preference is missing, so an unset flag shows the
                // connect text.
                if(PlayerPrefs.GetInt("twitterAuthorized") == 0){
                    _textToShow = LocalizationManager.DictionaryLanguages["twitterConnect"];
                }else{
                    _textToShow = LocalizationManager.DictionaryLanguages["unlinkTwitter"];
                }
            }
			else{
				_textToShow = LocalizationManager.DictionaryLanguages[Key];
            }
            // A null lookup result is shown as empty text.
            _textMesh.SetText(_textToShow ?? "");
        }

        private void UpdateScoreOutline()
        {
            // Only the two score labels get an outline, and not in the Tutorial scene.
            if (gameObject.name != "ScoreTextLabel" && gameObject.name != "HighscoreTextLabel")
                return;

            if (_gameManager.OnScene == "Tutorial")
                return;

            // Copies the material first so the outline width applies to this label only, not to
            // every text sharing the font material; the copy of the last call goes.
            _outlineMaterial = TextUtils.CopyFontMaterial(_textMesh, _outlineMaterial);
            _textMesh.fontSharedMaterial.SetFloat(ShaderUtilities.ID_OutlineWidth, 0.086f);
        }

        public void UpdateFont()
        {
            // Lets UpdateFont run even when Unity has not yet called Awake on this component.
            if(_gameManager == null || !_initialFontSaved){
                Awake();
            }
            switch (_gameManager.CurrentActiveLanguage)
            {
                //Cyrillic
                case 5:
                case 9:
                    {
                        var font = _gameManager.CyrillicFont;
                        _fontMaterial = _gameManager.CyrillicFontMat;

                        // Danger tags return early so the shared font material set at the end of
                        // the method does not replace the glow copy.
                        if (DangerTag)
                        {
                            GlowSharedMaterial(font, core.configs.Colors.DangerTag, 1);
                            return;
                        }
                        else
                        {
                            if (SpreeTag)
                                font = _gameManager.CyrillicSpreeFont;

                            // Only the "play" and "none" keys are forced to bold here; other
                            // labels keep their current style.
                            if (Key == "play" || Key == "none")
								_textMesh.fontStyle = FontStyles.Bold;

                            _textMesh.font = font;
                            _textMesh.characterSpacing = 0;
                        }
                        break;
                    }
                //Chinii-Japan
                case 6:
                case 7:
                    {
                        var font = _gameManager.ChiJapFont;
                        _fontMaterial = _gameManager.ChiJapFontMat;

                        if (DangerTag)
                        {
                            GlowSharedMaterial(font, core.configs.Colors.DangerTag, 1);
                            return;
                        }
                        else
                        {
                            if (SpreeTag)
                                font = _gameManager.ChiJapSpreeFont;

                            if (Key == "play" || Key == "none")     
                                _textMesh.fontStyle = FontStyles.Bold;
                            
                            _textMesh.font = font;
                            _textMesh.characterSpacing = 0;
                        }
                        break;
                    }
                //Korea
                case 8:
                    {
                        var font = _gameManager.KorFont;
                        _fontMaterial = _gameManager.KorFontMat;

                        if (DangerTag)
                        {
                            GlowSharedMaterial(font, core.configs.Colors.DangerTag, 1);
                            return;
                        }
                        else
                        {
                            if (SpreeTag)
                            {
                                font = _gameManager.KorSpreeFont;
                                // Unlike the other branches, the Korean spree font uses its own
                                // material instead of the language material.
                                _fontMaterial = _gameManager.KorSpreeFont.material;
                            }

                            _textMesh.font = font;

                            // Korean sets these keys to normal style rather than bold.
                            if (Key == "play" || Key == "none") 
                                _textMesh.fontStyle = FontStyles.Normal;

                            _textMesh.characterSpacing = 0;
                        }
                        break;
                    }
                //Latin
                default:
                    {
                        var font = (IsBold) ? 
                            _gameManager.LatinBoldFont : _gameManager.LatinFont;
                        _fontMaterial = (IsBold) ? 
                            _gameManager.LatinBoldFontMat : _gameManager.LatinFontMat;

                        if (DangerTag)
                        {
                            // Latin danger tags use a separate danger font rather than the bold or
                            // regular choice above.
                            GlowSharedMaterial(_gameManager.LatinDangerFont, core.configs.Colors.DangerTag, 1);
                            return;
                        }
                        else
                        {
                            if (SpreeTag)
                            {
                                font = _gameManager.LatinSpreeFont;
                            }

                            if (Key == "play" || Key == "none") 
                                _textMesh.fontStyle = FontStyles.Bold;

                            // MainMenu overrides both the regular and the spree font choice.
                            _textMesh.font = MainMenu ? 
                                _gameManager.MainMenuFont : font;
                            _textMesh.characterSpacing = InitialSpacing;

                        }
                        break;
                    }
            }

            // Non-danger labels share the language material, so the outer glow value set next
            // applies to every text using that material.
            _textMesh.fontSharedMaterial = _fontMaterial;
            _textMesh.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowOuter, 1);
            _textMesh.UpdateMeshPadding();

        }

        /// <summary>
        /// Sets the font and spacing, then gives the label its own copy of the current shared
        /// material so glow power and color change only this label. Each call makes a new copy.
        /// </summary>
        private void GlowSharedMaterial(TMP_FontAsset font, Color thisColor, float glowPower)
        {
            _textMesh.font = font;

            _textMesh.characterSpacing = InitialSpacing; 

            _textMesh.fontSharedMaterial = Instantiate(_textMesh.fontSharedMaterial);
            _textMesh.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower, glowPower);
            _textMesh.fontSharedMaterial.SetColor(ShaderUtilities.ID_GlowColor, thisColor);
            _textMesh.UpdateMeshPadding();

        }

        private void SynchMobileDifference()
        {
            // Any key other than the first sync title maps to the second mobile title.
            _textToShow = Key == "synchFirstTitlePc" ?
                LocalizationManager.DictionaryLanguages["synchFirstTitleMobile"] : LocalizationManager.DictionaryLanguages["synchScndTitleMobile"];
            _textMesh.SetText(_textToShow);
        }


    }
}
