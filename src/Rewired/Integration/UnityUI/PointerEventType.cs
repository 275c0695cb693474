/*
 * Tells whether a pointer event came from a mouse or a touch.
 */
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI {
    public enum PointerEventType { Mouse, Touch }
}
