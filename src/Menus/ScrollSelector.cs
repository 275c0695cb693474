/*
 * At start, sets its RectTransform height from the camera's visible width. While ScrollEnabled is
 * true, it moves a scrollbar on up and down input.
 */
using UnityEngine;
using UnityEngine.UI;
using core;

namespace Menus
{
    public class ScrollSelector : MonoBehaviour
    {
        public Scrollbar ScrollbarSelector;
        private RectTransform _rectTransform;
        public bool ScrollEnabled;

        private void Start()
        {
            _rectTransform = GetComponent<RectTransform>();
            
            // Orthographic size is half the view height, so this is the visible world width. Size
            // 5 at 16:9 gives 10 × 1.78 ≈ 17.8, which takes the first branch and a height of 17.8
            // × 260 / 22 ≈ 210. Widths under 17 keep the height unchanged.
            double orthSize = Camera.main.orthographicSize * 2d * Screen.width / Screen.height;
            if (orthSize >= 17 && orthSize < 18)
            {
                double newHeight = orthSize * 260 / 22;
                _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, (float) newHeight);
            }
            else if (orthSize >= 18)
            {
                double newHeight = orthSize * 230 / 22;
                _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, (float) newHeight);
            }
        }

        private void Update()
        {
            if (!ScrollEnabled)
            {
                return;
            }
            if (InputHandler.ProcessInputAsUpConstant())
            {
                // Moves 0.007 for each frame the input reports true; Unity clamps Scrollbar.value
                // to the 0 to 1 range.
                ScrollbarSelector.value += 0.007f;
            }
            if (InputHandler.ProcessInputAsDownConstant())
            {
                ScrollbarSelector.value -= 0.007f;
            }
        }
    }
}
