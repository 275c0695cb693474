/*
 * Keeps the selected UI element inside the visible area of this object's ScrollRect, scrolling
 * vertically with a margin whenever the selection moves past the viewport edge.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menus
{
    public class EventSensitiveScrollRect : MonoBehaviour
    {
        private const float ScrollMargin = 0.3f;
        private ScrollRect _sr;

        private void Awake()
        {
            _sr = GetComponent<ScrollRect>();
        }

        private void Update()
        {
            BaseEventData event_data = new BaseEventData(EventSystem.current);
            // ExecuteHierarchy runs the callback at most once, on the nearest object from the
            // parent upward that carries an event handler; without one nothing scrolls.
            ExecuteEvents.ExecuteHierarchy<IEventSystemHandler>(transform.parent.gameObject, event_data, UpdateDropdownScroll);
        }

        private void UpdateDropdownScroll<T>(T handler, BaseEventData eventData) where T : IEventSystemHandler
        {
            if (eventData.selectedObject == null)
            {
                return;
            }

            var content_rect = _sr.content.rect;
            var viewport_rect = _sr.viewport.rect;
            var content_height = content_rect.height;
            var viewport_height = viewport_rect.height;

            var focused_toggle_rect_tr = eventData.selectedObject.GetComponent<RectTransform>();
            // This local y is read as content space, so the selected item is expected to sit
            // directly under the content.
            var focused_toggle_local_pos_y = eventData.selectedObject.transform.localPosition.y;

            var focused_toggle_max_y = focused_toggle_local_pos_y + focused_toggle_rect_tr.rect.height / 2;
            var focused_toggle_min_y = focused_toggle_local_pos_y - focused_toggle_rect_tr.rect.height / 2;

            // Visible window in content space, with content extending downward from 0. For
            // example, content 1000 and viewport 200 give -200..0 at normalized y 1 and
            // -1000..-800 at 0.
            float mask_min_y = (content_height - viewport_height) * _sr.normalizedPosition.y - content_height;
            float mask_max_y = mask_min_y + viewport_height;
            float target_local_pos_y = 0;

            if (focused_toggle_max_y > mask_max_y)
            {
                target_local_pos_y = focused_toggle_max_y - viewport_height + focused_toggle_rect_tr.rect.height * ScrollMargin;
            }
            else if (focused_toggle_min_y < mask_min_y)
            {
                target_local_pos_y = focused_toggle_min_y - focused_toggle_rect_tr.rect.height * ScrollMargin;
            }
            else
            {
                return;
            }
            // Inverts the window formula so the target becomes the new window bottom. For example,
            // an item at -125..-75 (height 50) with the window at -1000..-800 gives target -260,
            // normalized 0.925, window -260..-60.
            float normalized_pos_y = (target_local_pos_y + content_height) / (content_height - viewport_height);
            _sr.normalizedPosition = new Vector2(0, Mathf.Clamp01(normalized_pos_y));
        }
    }
}
