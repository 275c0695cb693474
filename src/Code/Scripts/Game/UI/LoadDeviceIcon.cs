/*
 * Shows the glyph for one input action that matches the device used last. Each frame the input
 * type is read from the input manager as a string, and the sprite is looked up again only when
 * that string changes. SetIcon can also force a type from outside.
 */
using System.Linq;
using core;
using core.utilities;
using Game;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Scripts.Game.UI
{
    public class LoadDeviceIcon : MonoBehaviour
    {
        public Image Glyph;
        public int InputActionId;
        
        private ControlsMapperReference _mapperReference;
        private InputManager _inputManager;
        private string _currentInputType;

        private void Start()
        {
            _mapperReference = Finder.FindControlMapperReference();
            _inputManager = Finder.FindInputManager();
            SetIcon(_inputManager.LastInput.ToString());
        }

        private void Update()
        {
            var newInput = _inputManager.LastInput.ToString();
       
            if (_currentInputType == newInput) return;
            SetIcon(_inputManager.LastInput.ToString());
        }

        public void SetIcon(string newInputType)
        {
            _currentInputType = newInputType;
            SetMappedGlyph();
        }

        private void SetMappedGlyph()
        {
            // Unknown type names fall through to the keyboard glyphs, like the Keyboard case, and
            // both Xbox names share one list.
            switch (_currentInputType)
            {
                case "Keyboard":
                default:
                    Glyph.sprite = GetGlyphSprite(_mapperReference.KeyboardGlyphs, true);
                    break;
                case "X360":
                case "XOne":
                    Glyph.sprite = GetGlyphSprite(_mapperReference.XboxGlyphs, false);
                    break;
                case "Sony":
                    Glyph.sprite = GetGlyphSprite(_mapperReference.SonyGlyphs, false);
                    break;
                case "Steam":
                    Glyph.sprite = GetGlyphSprite(_mapperReference.SteamGlyphs, false);
                    break;
                case "Switch":
                    Glyph.sprite = GetGlyphSprite(_mapperReference.SwitchGlyphs, false);
                    break;
                case "Mouse":
                    // Mouse glyphs are picked by position rather than by mapped name: action 11
                    // takes the second sprite and every other action takes the first.
                    var mouseIndex = InputActionId == 11 ? 1 : 0;
                    Glyph.sprite = _mapperReference.MouseGlyphs[mouseIndex];
                    break;
            }
        }

        /// <summary>
        /// Finds the sprite whose name equals the key or button mapped to this action. If no name
        /// matches, FirstOrDefault gives null, and the Image's sprite is set to null.
        /// </summary>
        private Sprite GetGlyphSprite(System.Collections.Generic.List<Sprite> controlSprites, bool keyboard)
        {
            if (keyboard)
            {
                return controlSprites.FirstOrDefault(glyph => glyph.name == InputHandler.GetKeyboardMappedKey(InputActionId));
            }
            return controlSprites.FirstOrDefault(glyph => glyph.name == InputHandler.GetJoystickMappedButton(InputActionId));
        }
    }
}
