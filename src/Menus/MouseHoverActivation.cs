/*
 * When the pointer enters this element, asks the synch menu controls to make the configured zone
 * active, passing along the dark and transparent images.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menus
{
    public class MouseHoverActivation : MonoBehaviour, IPointerEnterHandler
    {
        
        public Image                    DarkArea;
        public Image                    TransparentArea;
        public SynchMenuControls        SynchControls;
        public SynchMenuControls.Zones  ZoneToActive;

        public void OnPointerEnter(PointerEventData data)
        {
           SynchControls.SwitchActiveZone(ZoneToActive, DarkArea, TransparentArea);
        }
    }
}
