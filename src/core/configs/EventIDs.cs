/*
 * Three event identifier strings exposed as static fields; instances of the component carry
 * nothing.
 */
using UnityEngine;

namespace core.configs
{
    public class EventIDs: MonoBehaviour
    {
        public static readonly string Master = "Master";

        public static readonly string Bajo = "Bajo";

        public static readonly string Melodia = "Melodia";
    }
}
