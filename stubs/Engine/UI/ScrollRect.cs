// Stand-in for Unity's UnityEngine.UI.ScrollRect: a headless version for the game's scripts; the scroll position is the
// content's anchoredPosition against the viewport (content anchored at the viewport's top left), no dragging or inertia.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 _previousPosition;
        private Vector2 _previousContentSize;
        private Vector2 _previousViewSize;

        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        /// <summary>0 at the left / bottom end of the content, 1 at the right / top end.</summary>
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                horizontalNormalizedPosition = value.x;
                verticalNormalizedPosition = value.y;
            }
        }

        public float horizontalNormalizedPosition
        {
            get
            {
                var hidden = HiddenSize().x;
                return hidden > 0 ? -content.anchoredPosition.x / hidden : 0f;
            }
            set
            {
                var hidden = HiddenSize().x;
                if (hidden > 0)
                {
                    content.anchoredPosition = new Vector2(-value * hidden, content.anchoredPosition.y);
                }
            }
        }

        public float verticalNormalizedPosition
        {
            get
            {
                var hidden = HiddenSize().y;
                return hidden > 0 ? 1f - content.anchoredPosition.y / hidden : 0f;
            }
            set
            {
                var hidden = HiddenSize().y;
                if (hidden > 0)
                {
                    content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1f - value) * hidden);
                }
            }
        }

        private RectTransform ViewRect
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

        /// <summary>How much of the content lies outside the view, per axis.</summary>
        private Vector2 HiddenSize()
        {
            if (content == null || ViewRect == null)
            {
                return Vector2.zero;
            }

            return content.rect.size - ViewRect.rect.size;
        }

        /// <summary>Raises onValueChanged once a frame when the content moved or a size changed.</summary>
        private void LateUpdate()
        {
            if (content == null || ViewRect == null)
            {
                return;
            }

            var position = content.anchoredPosition;
            var contentSize = content.rect.size;
            var viewSize = ViewRect.rect.size;
            if (position == _previousPosition && contentSize == _previousContentSize && viewSize == _previousViewSize)
            {
                return;
            }

            _previousPosition = position;
            _previousContentSize = contentSize;
            _previousViewSize = viewSize;
            onValueChanged.Invoke(normalizedPosition);
        }
    }
}
