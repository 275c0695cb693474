// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text): a headless version for the
// game's scripts; nothing is drawn, the values the scripts set and read are kept.
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color _color = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        /// <summary>Sizes the rect to the sprite's pixel size (100 pixels per unit, as the canvas reference).</summary>
        public virtual void SetNativeSize()
        {
            if (sprite == null)
            {
                return;
            }

            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : MaskableGraphic, StandIn.IVisibleText
    {
        [SerializeField]
        private string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public string VisibleText
        {
            get { return RichText.Strip(_text); }
        }
    }

    /// <summary>Removes rich-text tags such as &lt;b&gt; or &lt;color=#fff&gt; from a text.</summary>
    internal static class RichText
    {
        private static readonly Regex _tag = new Regex("<[^<>]*>");

        public static string Strip(string text)
        {
            return string.IsNullOrEmpty(text) ? "" : _tag.Replace(text, "");
        }
    }
}
