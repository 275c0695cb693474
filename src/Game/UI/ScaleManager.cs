/*
 * Holds a CurrentResolution string field, with no behaviour of its own.
 */
using UnityEngine;

namespace Game.UI
{
    public class ScaleManager : MonoBehaviour
    {
        public string CurrentResolution;
    }
}
