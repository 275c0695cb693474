/*
 * Keeps references to the Rewired control mapper, its apply and revert button descriptions and
 * per-device glyph sprite lists, and resolves an action's glyph by sprite name. GetControllerGlyph
 * picks the list for the controller InputManager last saw. Each lookup then returns the first
 * sprite whose name matches exactly, or null when none does.
 */
using System.Collections.Generic;
using System.Linq;
using core;
using Rewired.UI.ControlMapper;
using Rewired.UI.ControlMapper.Prefabs;
using UnityEngine;

namespace Game.UI
{
    public class ControlsMapperReference : MonoBehaviour
    {
        public GameObject ControlMapper;
        public ControlMapper MapperClass;
        /// <summary>
        /// These ButtonInfo values are passed to ControlMapper.OnButtonActivated, so apply and
        /// revert can be triggered from outside the mapper's own buttons.
        /// </summary>
        public ButtonInfo ApplyButtonAction;
        public ButtonInfo RevertButtonAction;
        public InputManager InputManager;
        public Transform InputTypesRoot;
        public Transform MapperCanvas;

        public List<Sprite> KeyboardGlyphs;
        public List<Sprite> MouseGlyphs;
        public List<Sprite> XboxGlyphs;
        public List<Sprite> SonyGlyphs;
        public List<Sprite> SteamGlyphs;
        public List<Sprite> SwitchGlyphs;

        public Sprite GetControllerGlyph(string glyphToFind)
        {
            // Both Xbox variants, and any controller value without its own case, use the Xbox
            // list.
            switch (InputManager.LastInput)
            {
                case InputHandler.LastController.X360:
                case InputHandler.LastController.XOne:
                    return GetXboxGlyph(glyphToFind);
                case InputHandler.LastController.Sony:
                    return GetSonyGlyph(glyphToFind);
                case InputHandler.LastController.Steam:
                    return GetSteamGlyph(glyphToFind);
                case InputHandler.LastController.Switch:
                    return GetSwitchGlyph(glyphToFind);
                default:
                    return GetXboxGlyph(glyphToFind);
            }
        }

        public Sprite GetKeyboardGlyph(string glyphToFind)
        {
            // Names must match the sprite asset name exactly, including case. The keyboard list is
            // queried directly, without going through LastInput.
            return KeyboardGlyphs.FirstOrDefault(glyph => glyph.name == glyphToFind);
        }

        private Sprite GetXboxGlyph(string glyphToFind)
        {
            return XboxGlyphs.FirstOrDefault(glyph => glyph.name == glyphToFind);
        }

        private Sprite GetSonyGlyph(string glyphToFind)
        {
            return SonyGlyphs.FirstOrDefault(glyph => glyph.name == glyphToFind);
        }

        private Sprite GetSteamGlyph(string glyphToFind)
        {
            return SteamGlyphs.FirstOrDefault(glyph => glyph.name == glyphToFind);
        }

        private Sprite GetSwitchGlyph(string glyphToFind)
        {
            return SwitchGlyphs.FirstOrDefault(glyph => glyph.name == glyphToFind);
        }
    }
}
