/*
 * Tracks player progress toward Steam achievements. It keeps counters and one-shot flags in
 * PlayerPrefs and sends unlocks through the Steamworks manager. Gameplay code calls the Add*
 * methods on each event; each one bumps a capped counter and unlocks when a threshold is first
 * crossed. SetFinishedThemeAchievement unlocks a theme's achievement once, guarded by a per-theme
 * flag. Every counted unlock also calls AddNewAchievementCompleted, which feeds the same counter
 * logic toward an overall achievement.
 */
using Steamworks;
using UnityEngine;
using static core.configs.Values;

namespace core.utilities
{
    public static class AchievementsManager
    {
        /// <summary>
        /// Every unlock in this class goes through here. It only forwards the name and keeps no
        /// local record, so callers that must not repeat an unlock guard it with their own
        /// PlayerPrefs flag or counter.
        /// </summary>
        public static void UnlockAchievement(string achName)
        {
            SteamworksManager.Instance.SetAchievement(achName);
        }

        /// <summary>
        /// Only forwards a stats reset to the Steamworks manager; the PlayerPrefs counters and
        /// flags are cleared separately by AllDataZero.
        /// </summary>
        public static void ResetAll()
        {
            SteamworksManager.Instance.ResetStats();
        }

        /// <summary>
        /// The PlayerPrefs flag decides whether anything happens, and GetInt returns 0 for a
        /// missing key. So the first finish of a theme unlocks, sets the flag to 1 and counts one
        /// completion, and later finishes do nothing. Flag key and achievement name differ in
        /// several cases, e.g. the "AsTheCrow" flag with the "CrowFlies" achievement. An index with
        /// no case, such as 11, 13 or a negative one, does nothing.
        /// </summary>
        public static void SetFinishedThemeAchievement(int activeTheme)
        {
            switch (activeTheme)
            {
                case 0: // Adrift
                    if (PlayerPrefs.GetInt("Adrift") == 0)
                    {
                        UnlockAchievement("Adrift");
                        PlayerPrefs.SetInt("Adrift", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 1: // High Tide
                    if (PlayerPrefs.GetInt("HighTide") == 0)
                    {
                        UnlockAchievement("HighTide");
                        PlayerPrefs.SetInt("HighTide", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 2: // As the crow flies
                    if (PlayerPrefs.GetInt("AsTheCrow") == 0)
                    {
                        UnlockAchievement("CrowFlies");
                        PlayerPrefs.SetInt("AsTheCrow", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 3: // Bale out
                    if (PlayerPrefs.GetInt("BaleOut") == 0)
                    {
                        UnlockAchievement("BaleOut");
                        PlayerPrefs.SetInt("BaleOut", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 4: // Afternoon watch       
                    if (PlayerPrefs.GetInt("Afternoon") == 0)
                    {
                        UnlockAchievement("AftWatch");
                        PlayerPrefs.SetInt("Afternoon", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 5: // Cut and run
                    if (PlayerPrefs.GetInt("CutAndRun") == 0)
                    {
                        UnlockAchievement("CutRun");
                        PlayerPrefs.SetInt("CutAndRun", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 6: // Deep six
                    if (PlayerPrefs.GetInt("DeepSix") == 0)
                    {
                        UnlockAchievement("DeepSix");
                        PlayerPrefs.SetInt("DeepSix", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 7: // Cruising
                    if (PlayerPrefs.GetInt("Cruising") == 0)
                    {
                        UnlockAchievement("CruiSpeed");
                        PlayerPrefs.SetInt("Cruising", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 8: // Feeling blue
                    if (PlayerPrefs.GetInt("Feeling") == 0)
                    {
                        UnlockAchievement("FeelBlue");
                        PlayerPrefs.SetInt("Feeling", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 9: // Davy Jones' locker
                    if (PlayerPrefs.GetInt("Davy") == 0)
                    {
                        UnlockAchievement("DaJoLocker");
                        PlayerPrefs.SetInt("Davy", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 10: // Sea Breeze
                    if (PlayerPrefs.GetInt("SeaBreeze") == 0)
                    {
                        UnlockAchievement("SeaBreeze");
                        PlayerPrefs.SetInt("SeaBreeze", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
                case 12: // Eternal
                    if (PlayerPrefs.GetInt("Eternal") == 0)
                    {
                        UnlockAchievement("EternalBeat");
                        PlayerPrefs.SetInt("Eternal", 1);
                        AddNewAchievementCompleted();
                    }

                    break;
            }
        }

        /// <summary>
        /// Writes 0 to the listed PlayerPrefs counters and flags only; no Steam call is made here,
        /// and any key not named in this list keeps its value.
        /// </summary>
        public static void AllDataZero()
        {
            PlayerPrefs.SetInt("DieTimes_10", 0);
            PlayerPrefs.SetInt("HitTimes_10", 0);

            PlayerPrefs.SetInt("Blue_1500", 0);
            PlayerPrefs.SetInt("Green_20", 0);
            PlayerPrefs.SetInt("Pink_20", 0);

            PlayerPrefs.SetInt("DestroyEnemies", 0);
            PlayerPrefs.SetInt("DestroyPairs", 0);

            PlayerPrefs.SetInt("AdriftPlays", 0);
            PlayerPrefs.SetInt("HighTidePlays", 0);
            PlayerPrefs.SetInt("AsTheCrowPlays", 0);
            PlayerPrefs.SetInt("BaleOutPlays", 0);
            PlayerPrefs.SetInt("AfternoonPlays", 0);
            PlayerPrefs.SetInt("CutAndRunPlays", 0);
            PlayerPrefs.SetInt("DeepSixPlays", 0);
            PlayerPrefs.SetInt("CruisingPlays", 0);
            PlayerPrefs.SetInt("FeelingPlays", 0);
            PlayerPrefs.SetInt("DavyPlays", 0);
            PlayerPrefs.SetInt("SeaBreezePlays", 0);
            PlayerPrefs.SetInt("EternalPlays", 0);

            // Resetting this counter makes AddNewAchievementCompleted count completions from zero
            // again.
            PlayerPrefs.SetInt("AllAchievements", 0);

            PlayerPrefs.SetInt("NotEnough", 0);
            PlayerPrefs.SetInt("BlurredLines", 0);
            PlayerPrefs.SetInt("Help", 0);
            PlayerPrefs.SetInt("OneMoreTime", 0);
            PlayerPrefs.SetInt("TooClose", 0);
            PlayerPrefs.SetInt("TheTwist", 0);
            PlayerPrefs.SetInt("StayingAlive", 0);
            PlayerPrefs.SetInt("LetsGetItOn", 0);
            PlayerPrefs.SetInt("ThatsWhatFriendsAreFor", 0);
            PlayerPrefs.SetInt("JustTheWayYouAre", 0);
            PlayerPrefs.SetInt("StairwayToHeaven", 0);
            PlayerPrefs.SetInt("ThatsAllRight", 0);
            PlayerPrefs.SetInt("BornToRun", 0);
            PlayerPrefs.SetInt("TossinAndTurnin", 0);
            PlayerPrefs.SetInt("TrulyMadlyDeeply", 0);
            PlayerPrefs.SetInt("RollingInTheDeep", 0);
        }

        /// <summary>
        /// Sends every theme index that SetFinishedThemeAchievement handles (0 to 10, then 12)
        /// through the flag-guarded path, so themes already finished are skipped and not counted
        /// twice.
        /// </summary>
        public static void CheatUnlockAchievements()
        {
            for (int i = 0; i < 11; i++)
            {
                SetFinishedThemeAchievement(i);
            }

            SetFinishedThemeAchievement(12);

            // The direct unlocks below have no flag check, so each run of this method adds one
            // completion per line to the AllAchievements counter, even for achievements already
            // unlocked.
            UnlockAchievement("TakesTwo");
            AddNewAchievementCompleted();

            UnlockAchievement("Physical");
            AddNewAchievementCompleted();

            UnlockAchievement("GoodVibes");
            AddNewAchievementCompleted();

            UnlockAchievement("99Problems");
            AddNewAchievementCompleted();

            UnlockAchievement("BiteDust");
            AddNewAchievementCompleted();

            UnlockAchievement("AllInGame");
            AddNewAchievementCompleted();

            UnlockAchievement("2112");
            AddNewAchievementCompleted();

            UnlockAchievement("Crazy");
            AddNewAchievementCompleted();

            UnlockAchievement("Closer");
            AddNewAchievementCompleted();

            UnlockAchievement("StairHeaven");
            AddNewAchievementCompleted();

            UnlockAchievement("AllRight");
            AddNewAchievementCompleted();

            UnlockAchievement("BornRun");
            AddNewAchievementCompleted();

            UnlockAchievement("TossTurn");
            AddNewAchievementCompleted();

            UnlockAchievement("MadDeep");
            AddNewAchievementCompleted();

            UnlockAchievement("RollDeep");
            AddNewAchievementCompleted();

            UnlockAchievement("Twist");
            AddNewAchievementCompleted();

            UnlockAchievement("StayAlive");
            AddNewAchievementCompleted();

            UnlockAchievement("Smooth");
            AddNewAchievementCompleted();

            UnlockAchievement("BlurLine");
            AddNewAchievementCompleted();

            UnlockAchievement("TooClose");
            AddNewAchievementCompleted();

            UnlockAchievement("OneMore");
            AddNewAchievementCompleted();

            UnlockAchievement("FriendsFor");
            AddNewAchievementCompleted();

            UnlockAchievement("NotEnough");
            AddNewAchievementCompleted();

            UnlockAchievement("WayYouAre");
            AddNewAchievementCompleted();

            UnlockAchievement("RingFire");
            AddNewAchievementCompleted();

            UnlockAchievement("BoomPow");
            AddNewAchievementCompleted();

            UnlockAchievement("WalkLine");
            AddNewAchievementCompleted();

            UnlockAchievement("BallsOfFire");
            AddNewAchievementCompleted();
        }

        /// <summary>
        /// Counts a death through SetAchievement, which caps the stored count at
        /// Achievements.DieCount and unlocks once it gets there.
        /// </summary>
        public static void AddDied()
        {
            SetAchievement("DieTimes_10", Achievements.DieCount, "Die10Times");
        }

        /// <summary>
        /// Same capped-counter path as AddDied, on the shield-detonation counter.
        /// </summary>
        public static void AddShieldDetonations()
        {
            SetAchievement("HitTimes_10", Achievements.HitCount, "RingFire");
        }

        /// <summary>
        /// Tiered counter: each tier unlocks only on the call where the count crosses it, with the
        /// old value below the threshold and the new value at or above it. With a first threshold
        /// of 10, only the step from 9 to 10 unlocks TakesTwo; the step from 10 to 11 sees current
        /// = 10 and skips it.
        /// </summary>
        public static void AddPairKills()
        {
            int current = PlayerPrefs.GetInt("DestroyPairs");

            // Once the count reaches KillPairCount3 it stays there, and further pair kills are
            // neither stored nor unlock anything.
            if (current >= Achievements.KillPairCount3)
            {
                return;
            }

            int newValue = current + 1;

            PlayerPrefs.SetInt("DestroyPairs", newValue);

            if (newValue >= Achievements.KillPairCount1 && current < Achievements.KillPairCount1)
            {
                UnlockAchievement("TakesTwo");
                AddNewAchievementCompleted();
            }

            if (newValue >= Achievements.KillPairCount2 && current < Achievements.KillPairCount2)
            {
                UnlockAchievement("Physical");
                AddNewAchievementCompleted();
            }

            // No current < KillPairCount3 test is needed here, because the early return already
            // guaranteed it.
            if (newValue >= Achievements.KillPairCount3)
            {
                UnlockAchievement("GoodVibes");
                AddNewAchievementCompleted();
            }
        }

        /// <summary>
        /// Same tiered scheme as AddPairKills, with five tiers, capped at KillEnemyCount5 on the
        /// DestroyEnemies counter.
        /// </summary>
        public static void AddEnemyKills()
        {
            int current = PlayerPrefs.GetInt("DestroyEnemies");

            if (current >= Achievements.KillEnemyCount5)
            {
                return;
            }

            int newValue = current + 1;

            PlayerPrefs.SetInt("DestroyEnemies", newValue);

            if (newValue >= Achievements.KillEnemyCount1 && current < Achievements.KillEnemyCount1)
            {
                UnlockAchievement("99Problems");
                AddNewAchievementCompleted();
            }

            if (newValue >= Achievements.KillEnemyCount2 && current < Achievements.KillEnemyCount2)
            {
                UnlockAchievement("BiteDust");
                AddNewAchievementCompleted();
            }

            if (newValue >= Achievements.KillEnemyCount3 && current < Achievements.KillEnemyCount3)
            {
                UnlockAchievement("AllInGame");
                AddNewAchievementCompleted();
            }

            if (newValue >= Achievements.KillEnemyCount4 && current < Achievements.KillEnemyCount4)
            {
                UnlockAchievement("2112");
                AddNewAchievementCompleted();
            }

            if (newValue >= Achievements.KillEnemyCount5)
            {
                UnlockAchievement("Crazy");
                AddNewAchievementCompleted();
            }
        }

        public static void AddThemePlays(int theme)
        {
            // newValue stays -1 for a theme outside 0 to 11 and when SetThemePlays reports the
            // count already full, so neither case can unlock Closer.
            int newValue = -1;

            switch (theme)
            {
                case 0:
                    newValue = SetThemePlays("AdriftPlays");
                    break;
                case 1:
                    newValue = SetThemePlays("HighTidePlays");
                    break;
                case 2:
                    newValue = SetThemePlays("AsTheCrowPlays");
                    break;
                case 3:
                    newValue = SetThemePlays("BaleOutPlays");
                    break;
                case 4:
                    newValue = SetThemePlays("AfternoonPlays");
                    break;
                case 5:
                    newValue = SetThemePlays("CutAndRunPlays");
                    break;
                case 6:
                    newValue = SetThemePlays("DeepSixPlays");
                    break;
                case 7:
                    newValue = SetThemePlays("CruisingPlays");
                    break;
                case 8:
                    newValue = SetThemePlays("FeelingPlays");
                    break;
                case 9:
                    newValue = SetThemePlays("DavyPlays");
                    break;
                case 10:
                    newValue = SetThemePlays("SeaBreezePlays");
                    break;
                case 11:
                    newValue = SetThemePlays("EternalPlays");
                    break;
            }

            // Fires only on the step to exactly 5, because SetThemePlays returns -1 once the count
            // is already 5, and only for the first theme to get there: the flag blocks the rest.
            if (newValue >= Achievements.PlaysCount && PlayerPrefs.GetInt("Closer") == 0)
            {
                UnlockAchievement("Closer");
                PlayerPrefs.SetInt("Closer", 1);
                AddNewAchievementCompleted();
            }
        }

        /// <summary>
        /// Adds one to a theme's play count and returns the new value. Once the count has reached
        /// PlaysCount it returns -1 without writing, so the stored value never passes it.
        /// </summary>
        private static int SetThemePlays(string prefName)
        {
            int current = PlayerPrefs.GetInt(prefName);

            if (current >= Achievements.PlaysCount)
            {
                return -1;
            }

            int newValue = current + 1;

            PlayerPrefs.SetInt(prefName, newValue);

            return newValue;
        }

        public static void AddBlueDied()
        {
            SetAchievement("Blue_1500", Achievements.BlueDiedCount, "BoomPow");
        }

        public static void AddGreenDied()
        {
            SetAchievement("Green_20", Achievements.GreenDiedCount, "WalkLine");
        }

        public static void AddPinkDied()
        {
            SetAchievement("Pink_20", Achievements.PinkDiedCount, "BallsOfFire");
        }

        /// <summary>
        /// Counts one completed achievement toward Respect through the shared capped counter. On
        /// the call that reaches the goal, SetAchievement calls back into this method. That nested
        /// call finds the counter already at the goal, re-sends the Respect unlock and returns, so
        /// the recursion stops after one level.
        /// </summary>
        public static void AddNewAchievementCompleted()
        {
            SetAchievement("AllAchievements", Achievements.AllAchievements, "Respect");
        }

        /// <summary>
        /// Reads counterName, which is 0 if missing. If it has already reached goalValue, this only
        /// re-sends the unlock, without writing or counting. Otherwise it stores count + 1 and, on
        /// the call that reaches the goal, unlocks and counts one completion. With goal 10, a
        /// stored 9 becomes 10, unlocks and counts; the next call sees 10, re-sends the unlock and
        /// leaves the counter at 10.
        /// </summary>
        private static void SetAchievement(string counterName, int goalValue, string achievementName)
        {
            int current = PlayerPrefs.GetInt(counterName);

            if (current >= goalValue)
            {
                UnlockAchievement(achievementName);
                return;
            }

            int newValue = current + 1;

            PlayerPrefs.SetInt(counterName, newValue);

            if (newValue >= goalValue)
            {
                UnlockAchievement(achievementName);
                AddNewAchievementCompleted();
            }
        }
    }
}
