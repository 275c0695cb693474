/*
 * Central palette of UI, song-theme and player colors. Most are declared as Color32 bytes that
 * convert implicitly to Unity's 0–1 float Color, so an alpha of 128 becomes about 0.5. Nested
 * static classes group the colors by screen or feature and expose them as readonly fields. Two
 * helpers pick values at runtime: GetPlayersColor maps a player number to one of ten PlayerColors,
 * and ConeSkins.GetSkinValue fetches a hex string by field name through reflection.
 * DS4Colors.SongsColors gathers the twelve song theme colors into an ordered list.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace core.configs
{
    public static class Colors
    {
        /// <summary>
        /// Color32 channels run 0–255, and assigning one to Color divides each by 255; for example,
        /// WhiteTrans alpha 50 becomes about 0.196.
        /// </summary>
        public static readonly Color White = new Color32(255, 255, 255, 255);
        public static readonly Color WhiteTrans = new Color32(255, 255, 255, 50);
        public static readonly Color WhiteTransSpree = new Color32(255, 255, 255, 63);
        public static readonly Color Black = new Color32(0, 0, 0, 255);
        public static readonly Color LightWhite = new Color32(240, 240, 240, 255);
        public static readonly Color GrayButton = new Color32(49, 49, 49, 255);

        /// <summary>
        /// Same RGB as GreenButtonFull, but with alpha 100 (about 0.39) instead of a fully opaque
        /// 255.
        /// </summary>
        public static readonly Color GreenButton = new Color32(50, 172, 135, 100);
        public static readonly Color GreenButtonFull = new Color32(50, 172, 135, 255);
        /// <summary>
        /// White RGB with zero alpha, so blending between White and Transparent changes only
        /// opacity.
        /// </summary>
        public static readonly Color Transparent = new Color32(255, 255, 255, 0);
        public static readonly Color FailSpree = new Color32(255, 14, 0, 255);

        public static readonly Color DangerTag = new Color32(150,0,0,255);
        

        //Adrift
        public static readonly Color Adrift = new Color32(118, 255, 168, 255);
        public static readonly Color HighTide = new Color32(72, 251, 123, 255);

        //As the crow flies
        public static readonly Color CrowFlies = new Color32(167, 254, 255, 255);
        //Bale Out
        public static readonly Color BaleOut = new Color32(171, 237, 253, 255);
        //Afternoon Watch
        public static readonly Color Afternoon = new Color32(253, 199, 111, 255);
        
        //Cut and Run
        public static readonly Color CutRun = new Color32(255, 163, 116, 255);
        public static readonly Color DeepSix = new Color32(122, 244, 159, 255);
        
        //Cruising
        public static readonly Color Cruising= new Color32(139,176,255,255);
        public static readonly Color FeelingBlue= new Color32(255, 144, 116, 255);
        //Davy Jones
        public static readonly Color DavyJones = new Color32(255, 244, 117, 255);
        public static readonly Color SeaBreeze = new Color32(255, 129, 180, 255);
        public static readonly Color EternalBeat = new Color32(255, 134, 132, 255);

        /// <summary>
        /// Overlay colors: DarkVisible is black at alpha 127 (about 0.5), and TransparentInvisible
        /// is the same black fully transparent; GrayPressed repeats the GrayButton values.
        /// </summary>
        public static class Synch
        {
            public static readonly Color DarkVisible = new Color32(0, 0, 0, 127);
            public static readonly Color TransparentInvisible = new Color32(0, 0, 0, 0);
            public static readonly Color GrayPressed = new Color32(49, 49, 49, 255);
        }

        public static class MenuButtons
        {
            public static readonly Color RedDisabled = new Color32(255, 130, 130, 255);
            public static readonly Color GreenEnabled = new Color32(160, 255, 130, 255);
        }

        /// <summary>
        /// Disabled is light gray at alpha 128, so a disabled button shows at roughly half opacity;
        /// Enabled is opaque white.
        /// </summary>
        public static class ColorButtons
        {
            public static readonly Color Disabled = new Color32(200, 200, 200, 128);
            public static readonly Color Enabled = new Color32(255, 255, 255, 255);
        }

        /// <summary>
        /// Both overlays are black and differ only in alpha, 128 versus 0, so toggling between them
        /// fades rather than recolors.
        /// </summary>
        public static class ControlsMapper
        {
            public static readonly Color OverlayOn = new Color32(0, 0, 0, 128);
            public static readonly Color OverlayOff = new Color32(0, 0, 0, 0);
        }

        public static class LineAttack
        {
            //Color values
            public static readonly Color IdleShot = new Color32(250, 165, 160, 255);
            public static readonly Color IdleShot2 = new Color32(246, 198, 195, 255);
            public static readonly Color FailShot = new Color32(182, 70, 70, 255);
            public static readonly Color SuccessShot = new Color32(101, 249, 255, 255);
        }

        /// <summary>
        /// Cone skins are kept as #RRGGBBAA hex strings rather than Color values, each ending in FF
        /// for full alpha, so they must be parsed before use as colors.
        /// </summary>
        public static class ConeSkins
        {
            //Color values
            public static readonly string ConeSkin1 = "#FAA29EFF";
            public static readonly string ConeSkin2 = "#5CFF96FF";
            public static readonly string ConeSkin3 = "#B3FAFEFF";
            public static readonly string ConeSkin4 = "#B1EEFFFF";
            public static readonly string ConeSkin5 = "#F9C86CFF";
            public static readonly string ConeSkin6 = "#FFA374FF";
            public static readonly string ConeSkin7 = "#87FEAEFF";
            public static readonly string ConeSkin8 = "#7FB3FEFF";
            public static readonly string ConeSkin9 = "#FF8A70FF";
            public static readonly string ConeSkin10 = "#FAEE76FF";
            public static readonly string ConeSkin11 = "#FF8EC4FF";
            public static readonly string ConeSkin12 = "#FF898BFF";

            /// <summary>
            /// Prefix of the numbered skin fields: "ConeSkin" plus 3 gives "ConeSkin3", which
            /// GetSkinValue resolves to "#B3FAFEFF".
            /// </summary>
            public static readonly string ConeSkinBase = "ConeSkin";
            /// <summary>
            /// Looks up a public static field of ConeSkins by exact, case-sensitive name and
            /// returns its value as a string. An unknown name makes GetField return null, and the
            /// ?. operator then yields null instead of throwing. Any public static field matches,
            /// so passing "ConeSkinBase" returns "ConeSkin".
            /// </summary>
            public static string GetSkinValue(string variableName)
            {
                return typeof(ConeSkins).GetField(variableName, BindingFlags.Static | BindingFlags.Public)?.GetValue(null).ToString();
            }
        }

        /// <summary>
        /// Ten opaque player colors; GetPlayersColor fixes which player number uses each one.
        /// </summary>
        public static class PlayerColors
        {
            //Color values
            public static readonly Color Blue = new Color32(136, 205, 255, 255);
            public static readonly Color LightBlue = new Color32(171, 250, 243, 255);
            public static readonly Color Purple = new Color32(114, 94, 216, 255);
            public static readonly Color Pink = new Color32(187, 75, 197, 255);
            public static readonly Color LightPink = new Color32(235, 174, 240, 255);
            public static readonly Color Red = new Color32(255, 111, 111, 255);
            public static readonly Color Orange = new Color32(255, 197, 111, 255);
            public static readonly Color Yellow= new Color32(255, 248, 111, 255);
            public static readonly Color Green= new Color32(169, 221, 110, 255);
            public static readonly Color BlueGreen= new Color32(110, 221, 149, 255);
        }

        /// <summary>
        /// Maps player numbers 1–10 to PlayerColors in an interleaved order (Blue, Red, LightBlue,
        /// Orange, and so on). -1 means no player color and returns White. Every other value,
        /// including 0 and 11, falls to default and returns Blue, the same as player 1. For
        /// example, GetPlayersColor(4) is Orange and GetPlayersColor(12) is Blue.
        /// </summary>
        public static Color GetPlayersColor(int color)
        {
            switch (color) 
            {
                case 1: //Player one
                    return PlayerColors.Blue;
                case 2:
                    return PlayerColors.Red;
                case 3:
                    return PlayerColors.LightBlue;
                case 4:
                    return PlayerColors.Orange;
                case 5:
                    return PlayerColors.Purple;
                case 6:
                    return PlayerColors.Yellow;
                case 7:
                    return PlayerColors.Pink;
                case 8:
                    return PlayerColors.Green;
                case 9:
                    return PlayerColors.LightPink;
                case 10:
                    return PlayerColors.BlueGreen;
                case -1: //No color
                    return White;
                // Out-of-range numbers reuse player one's color rather than failing.
                default:
                    return PlayerColors.Blue;
            }
        }

        //DS4 Song Themes Colors
        public static class DS4Colors
        {
            //Color values

            public static readonly Color Adrift = new Color32(116, 255, 211, 255);
            /// <summary>
            /// DS4Colors values differ from the same-named top-level song colors; for example,
            /// DeepSix is (255, 123, 179) here but (122, 244, 159) above, so the two sets are not
            /// interchangeable.
            /// </summary>
            public static readonly Color HighTide = new Color32(144, 0, 88, 255);
            public static readonly Color AsTheCrowFlies = new Color32(48, 0, 204, 255);
            public static readonly Color BaleOut = new Color32(63, 221, 255, 255);
            public static readonly Color AfternoonWatch = new Color32(255, 158, 63, 255);
            public static readonly Color CutAndRun = new Color32(81, 172, 0, 255);
            public static readonly Color DeepSix = new Color32(255, 123, 179, 255);
            public static readonly Color CruisingSpeed = new Color32(109, 119, 120, 255);
            public static readonly Color FeelingBlue = new Color32(109, 220, 195, 255);
            public static readonly Color DavyJonesLocker = new Color32(0, 132, 255, 255);
            public static readonly Color SeaBreeze = new Color32(255, 116, 188, 255);
            public static readonly Color EternalBeat = new Color32(255, 174, 0, 255);
            /// <summary>
            /// Startup, Ranking and GameOver are partially transparent (alpha 200, 225 and 128);
            /// every other DS4Colors entry is opaque.
            /// </summary>
            public static readonly Color Startup = new Color32(255,255, 255, 200);
            public static readonly Color MainMenu = new Color32(20, 200, 20, 255);
            public static readonly Color ControlsMapper = new Color32(55, 132, 175, 255);
            public static readonly Color Ranking = new Color32(255, 255, 255, 225);
            public static readonly Color Danger = new Color32(255, 0, 0, 255);
            public static readonly Color GameOver = new Color32(186, 0, 0, 128);


            /// <summary>
            /// Holds the twelve song colors in a fixed order, from Adrift at index 0 through
            /// EternalBeat at 11; the screen and state colors declared after EternalBeat are left
            /// out. The field is neither readonly nor an immutable list, so any code can add,
            /// remove or replace entries for all readers.
            /// </summary>
            public static List<Color> SongsColors = new List<Color>
            {
                Adrift,
                HighTide,
                AsTheCrowFlies,
                BaleOut,
                AfternoonWatch,
                CutAndRun,
                DeepSix,
                CruisingSpeed,
                FeelingBlue,
                DavyJonesLocker,
                SeaBreeze,
                EternalBeat
            };
        }
    }
}
