/*
 * Gameplay and UI tuning numbers grouped into nested static classes. Most are const and get baked
 * into the code that reads them. ArcWidth, ArcSmoothness and Metronome.AttackLineBaseScale are
 * plain static fields, so they can change at runtime for every reader. The only logic is
 * Resolutions.ItsTheResolution, an exact string check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace core.configs
{
    public static class Values
    {
        /// <summary>
        /// Mutable statics: an assignment anywhere changes the arc width and smoothness for all
        /// later readers.
        /// </summary>
        public static float ArcWidth = 0.15F;

        public static float ArcSmoothness = 3F;
        
        
        public static class Beats
        {
            /// <summary>
            /// Readonly Vector3 at (-25, -25, 0); because it is a struct, each read yields a copy.
            /// </summary>
            public static readonly Vector3 PoolPosition = new Vector3(-25F, -25F, 0F);
        }

        /// <summary>
        /// Unlike the const duration, AttackLineBaseScale is a writable static Vector3: reading it
        /// copies it, but assigning to it replaces it globally.
        /// </summary>
        public static class Metronome
        {
            /**
             * Effect duration when hitted or unhitted
             */
            public const float FailEffectDuration = 0.5F;
            /**
             * Attack line scale
             */
            public static Vector3 AttackLineBaseScale = new Vector3(.5F, 1, 1);
        }
        
        //Countdown
        public static class Countdown
        {
            /// <summary>
            /// Twelve durations: six distinct leading values, then 1.468384 repeated six times.
            /// Only the list reference is readonly, so entries can still be changed.
            /// </summary>
            public static readonly List<float> CounterTimes = new List<float>()
            {
                3.968384F,
                3.468384F,
                3.468384F,
                3.968384F,
                4.28384F,
                4.168384F,
                1.468384F, 1.468384F, 1.468384F, 1.468384F, 1.468384F, 1.468384F
            };
        }

        /// <summary>
        /// Each resolution is written "W x H", with single spaces around a lowercase x.
        /// </summary>
        public static class Resolutions
        {
            //Resolutions allowed
            public const string Res1400X1050 = "1400 x 1050";
            public const string Res1280X1024 = "1280 x 1024";
            public const string Res1280X960 = "1280 x 960";
            public const string Res1152X864 = "1152 x 864";
            public const string Res1024X768 = "1024 x 768";
            public const string Res800X600 = "800 x 600";
            public const string Res720X576 = "720 x 576";
            public const string Res720X480 = "720 x 480";
            public const string Res640X480 = "640 x 480";
            public const string Res512X384 = "512 x 384";
            public const string Res400X300 = "400 x 300";
            public const string Res320X240 = "320 x 240";

            /// <summary>
            /// Compares against all twelve constants with ordinal, case-sensitive string equality,
            /// so "800 x 600" passes while "800x600" or "800 X 600" fails; null matches none and
            /// returns false.
            /// </summary>
            public static bool ItsTheResolution(string value)
            {
                return value == Res320X240 || value == Res400X300 || value == Res512X384 || value == Res640X480 || value == Res720X480 || value == Res720X576 || value == Res800X600 || value == Res1024X768 || value == Res1152X864 || value == Res1280X960 || value == Res1280X1024 || value == Res1400X1050;
            }
        }

        public static class Achievements
        {
            //Die 10times
            public const int DieCount = 10;
            //Hit 10 times
            public const int HitCount = 10;
            //Play levels 5 times
            public const int PlaysCount = 5;
            
            //Kill enemies
            public const int KillEnemyCount1 = 99;
            public const int KillEnemyCount2 = 1000;
            public const int KillEnemyCount3 = 3500;
            public const int KillEnemyCount4 = 2112;
            public const int KillEnemyCount5 = 5000;

            //Kill pairs
            public const int KillPairCount1 = 10;
            public const int KillPairCount2 = 50;
            public const int KillPairCount3 = 100;

            public const int BlueDiedCount = 1500;

            public const int GreenDiedCount = 20;

            public const int PinkDiedCount = 20;

            public const int AllAchievements = 43;
        }

        /// <summary>
        /// Case3 at 0.245 sits 0.01 below Case2 at 0.255, and Case2 equals
        /// Enemies.ForwardMovementValue.
        /// </summary>
        public static class AimPoints
        {
            // Distance where the aim needs to appear between each circle in line attacks

            /**
             * CAUTION!!!! CAUTION!!!! CAUTION!!!!
             */
            // Distance from circle where it appears timed and well and EARLY
            public const float DistanceBetweenCirclesCase3 = .245F;
            // Distance from circle where it appears OK and LATE
            public const float DistanceBetweenCirclesCase2 = 0.255F;
        }

        public static class Enemies
        {
            // What's the forward movement for the enemy?
            public const float ForwardMovementValue = 0.255F;
        }

        /// <summary>
        /// Emote alpha runs from 0 to 1, Unity's full color alpha span.
        /// </summary>
        public static class Fadings
        {
            // Maximum emote alpha
            public const float MaxAlpha = 1F;
            // Minimum emote alpha
            public const float MinAlpha = 0F;
        }

        /// <summary>
        /// By value, MaxRadius 400 &lt; MedRadius 450 &lt; MinRadius 550.
        /// </summary>
        public static class Scores
        {
            public const float MinRadius = 550F;
            public const float MaxRadius = 400F;
            public const float MedRadius = 450F;
        }

        public static class Sonar
        {
            public const float RadiusReduction = 0.71F;
            public const float DistanceReduction = 0.22F;
        }
    }
}
