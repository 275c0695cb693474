/*
 * Four opaque score colors, Blue, Green, Orange and Red, built from Color32 byte values; no logic.
 */
using UnityEngine;

namespace core.configs
{
    public static class ScoreColors
    {
        public static readonly Color Blue = new Color32(60,255,227,255);
        public static readonly Color Green = new Color32(221,255,26,255);
        public static readonly Color Orange = new Color32(255,194,5,255);
        public static readonly Color Red = new Color32(255,20,92,255);
    }
}
