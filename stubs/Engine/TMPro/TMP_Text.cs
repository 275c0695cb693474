// Stand-in for TextMesh Pro's text types (TMP_Text, TextMeshProUGUI, TMP_Asset, TMP_FontAsset,
// FontStyles, ShaderUtilities): a headless version for the game's scripts; the text and its style are kept, no mesh is built.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }

    public class TMP_Asset : ScriptableObject
    {
        public Material material;
    }

    /// <summary>A font asset; like TextMesh Pro's, it comes with its own distance-field material.</summary>
    public class TMP_FontAsset : TMP_Asset
    {
        public TMP_FontAsset()
        {
            material = new Material(Shader.Find("TextMeshPro/Distance Field"));
        }
    }

    /// <summary>Shader property ids of the TextMesh Pro distance-field shader.</summary>
    public static class ShaderUtilities
    {
        public static int ID_GlowColor = Shader.PropertyToID("_GlowColor");
        public static int ID_GlowOuter = Shader.PropertyToID("_GlowOuter");
        public static int ID_GlowPower = Shader.PropertyToID("_GlowPower");
        public static int ID_OutlineWidth = Shader.PropertyToID("_OutlineWidth");
    }

    public abstract class TMP_Text : MaskableGraphic, StandIn.IVisibleText
    {
        private static TMP_FontAsset _defaultFont;

        [SerializeField]
        private string _text = "";

        [SerializeField]
        private TMP_FontAsset _font;

        [SerializeField]
        private Material _sharedMaterial;

        static TMP_Text()
        {
            StandIn.Engine.Resetting += () => _defaultFont = null;
        }

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public float fontSize { get; set; } = 36f;

        public FontStyles fontStyle { get; set; }

        /// <summary>Extra space between characters, in hundredths of an em.</summary>
        public float characterSpacing { get; set; }

        public float alpha
        {
            get { return color.a; }
            set
            {
                var c = color;
                c.a = value;
                color = c;
            }
        }

        /// <summary>The font asset; the default font when none was given. Setting one switches to its material.</summary>
        public TMP_FontAsset font
        {
            get { return _font != null ? _font : DefaultFont(); }
            set
            {
                _font = value;
                _sharedMaterial = value != null ? value.material : null;
            }
        }

        /// <summary>The material in use: the one set, or else the font's.</summary>
        public virtual Material fontSharedMaterial
        {
            get { return _sharedMaterial != null ? _sharedMaterial : font.material; }
            set { _sharedMaterial = value; }
        }

        public string VisibleText
        {
            get { return RichText.Strip(_text); }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        /// <summary>Width and height of the text, estimated from its lines, size and spacing (half an em a character).</summary>
        public Vector2 GetRenderedValues(bool onlyVisibleCharacters)
        {
            var lines = VisibleText.Split('\n');
            var longest = 0;
            foreach (var line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }

            if (longest == 0)
            {
                return Vector2.zero;
            }

            var width = longest * fontSize * 0.5f + (longest - 1) * characterSpacing * fontSize * 0.01f;
            return new Vector2(width, lines.Length * fontSize * 1.2f);
        }

        /// <summary>No mesh is built headless.</summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
        }

        /// <summary>No mesh is built headless.</summary>
        public virtual void UpdateMeshPadding()
        {
        }

        /// <summary>The font a text gets when none is assigned, as TextMesh Pro's settings give it.</summary>
        private static TMP_FontAsset DefaultFont()
        {
            if (_defaultFont == null)
            {
                _defaultFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
                _defaultFont.name = "LiberationSans SDF";
                _defaultFont.material = new Material(Shader.Find("TextMeshPro/Distance Field"));
                _defaultFont.material.name = "LiberationSans SDF Material";
            }

            return _defaultFont;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
