// Stand-in for Rewired's ComponentControls TouchInteractable / TouchRegion: raises pointer down / up events from the
// touches Unity's Input reports that no other UI object takes.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.ComponentControls
{
    public abstract class TouchInteractable : MonoBehaviour
    {
    }

    public sealed class TouchRegion : TouchInteractable
    {
        public event Action<PointerEventData> PointerDownEvent;

        public event Action<PointerEventData> PointerUpEvent;

        /// <summary>
        /// Each frame while active and enabled: a touch that began goes down, one that ended goes up, unless it landed
        /// on another UI object (a button above the region), which takes it alone.
        /// </summary>
        private void Update()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.On != null && touch.On != gameObject)
                {
                    continue;
                }

                if (touch.phase == TouchPhase.Began)
                {
                    PointerDownEvent?.Invoke(EventData(touch));
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    PointerUpEvent?.Invoke(EventData(touch));
                }
            }
        }

        private static PointerEventData EventData(Touch touch)
        {
            return new PointerEventData(EventSystem.current) { position = touch.position };
        }
    }
}
