/*
 * Fixed cone size vectors and tutorial radar colors, all static; the MonoBehaviour itself holds no
 * instance data.
 */
using UnityEngine;

namespace core.configs
{
    public class Cones: MonoBehaviour
    {
        /// <summary>
        /// Each vector is (s, -s), with s growing from 0.78 for Cone1 to 2.56 for Cone6.
        /// </summary>
        public static readonly Vector2 Cone1 = new Vector2(.78F, -.78F);
        public static readonly Vector2 Cone2 = new Vector2(1, -1);
        public static readonly Vector2 Cone3 = new Vector2(1.32F, -1.32F);
        public static readonly Vector2 Cone4 = new Vector2(1.8F, -1.8F);
        public static readonly Vector2 Cone5 = new Vector2(2.3F, -2.3F);
        public static readonly Vector2 Cone6 = new Vector2(2.56F, -2.56F);

        public static class TutorialCones
        {
            /// <summary>
            /// Tutorial radar colors are all opaque.
            /// </summary>
            public static readonly Color BlueRadar = new Color32(255, 195, 110, 255);
            public static readonly Color GreenRadar = new Color32(255, 144, 204, 255);
            public static readonly Color PinkRadar = new Color32(204, 255, 144, 255);
            public static readonly Color YellowRadar = new Color32(196, 144, 255, 255);
        }
    }
}
