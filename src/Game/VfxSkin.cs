/*
 * Holds one serialized integer, ConeSkinColorCode, with no behaviour here.
 */
using UnityEngine;

namespace Game
{
    public class VfxSkin : MonoBehaviour
    {
        public int ConeSkinColorCode;
    }
}
