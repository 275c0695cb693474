// Stand-in host API: queues input for UnityEngine.Input, applied at the input step of the next frame (not part of Unity).
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// Input for the game. Events are applied in order at the next frame's input step; at most one touch change
    /// (down or up) per frame, so a down and an up queued together give Began on one frame and Ended on the next.
    /// </summary>
    public static class InputFeed
    {
        /// <summary>
        /// A finger goes down at a screen point: touch 0 (and mouse button 0), or touch 1 beside a held one; when it
        /// lands on an object's rect, the pointer is over that object's colliders.
        /// </summary>
        public static void TouchDown(Vector2 screenPoint, GameObject on = null) =>
            Input.Enqueue(new Input.FeedEvent { Kind = Input.FeedKind.TouchDown, Point = screenPoint, On = on });

        /// <summary>The most recent finger down slides to a screen point.</summary>
        public static void TouchMove(Vector2 screenPoint) =>
            Input.Enqueue(new Input.FeedEvent { Kind = Input.FeedKind.TouchMove, Point = screenPoint });

        /// <summary>The most recent finger down is lifted.</summary>
        public static void TouchUp() => Input.Enqueue(new Input.FeedEvent { Kind = Input.FeedKind.TouchUp });

        /// <summary>A button is down for one frame (GetButtonDown that frame, GetButtonUp the next).</summary>
        public static void PressButton(string name) => Input.Enqueue(new Input.FeedEvent { Kind = Input.FeedKind.PressButton, Name = name });

        /// <summary>A button goes down and stays held until ReleaseButton.</summary>
        public static void HoldButton(string name) => Input.Enqueue(new Input.FeedEvent { Kind = Input.FeedKind.HoldButton, Name = name });

        public static void ReleaseButton(string name) => Input.Enqueue(new Input.FeedEvent { Kind = Input.FeedKind.ReleaseButton, Name = name });

        /// <summary>A key is down for one frame (GetKeyDown, anyKeyDown that frame).</summary>
        public static void PressKey(KeyCode key) => Input.Enqueue(new Input.FeedEvent { Kind = Input.FeedKind.PressKey, Key = key });
    }
}
