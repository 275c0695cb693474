/*
 * Holds the string names the game shares, grouped by area: achievement and counter IDs, beat and
 * cone animation names, controller input labels, scene object and scene names, and platform
 * labels. Nearly all are const, so the compiler embeds each value where it is used, and code in
 * other assemblies keeps the old text until it is rebuilt. ThemeNames is the exception: its fields
 * are static strings filled from the localization dictionary when the type is initialized, and
 * GetThemeTitle reads them by field name through reflection. Many values differ from their member
 * names, so match on the value.
 */
using UnityEngine;

namespace core.configs
{
    /// <summary>
    /// A static container only; the nested classes group the names, so callers write forms such as
    /// Names.Scenes.MainMenu.
    /// </summary>
    public static class Names
    {
        /// <summary>
        /// Unlike its siblings, this class is not static, and it holds mutable static fields rather
        /// than constants, since a const cannot take a value from a run-time dictionary lookup.
        /// </summary>
        public class ThemeNames
        {
            /// <summary>
            /// Returns the value of the public static field whose name equals variableName. For
            /// example, "Theme3" gives Theme3's localized title. The match is case-sensitive, so
            /// "theme3" finds no field, and the null-conditional then makes the whole call return
            /// null. A method name such as GetThemeTitle is not a field, so it also gives null.
            /// </summary>
            public static string GetThemeTitle(string variableName)
            {
                // GetField searches only the public static fields of this class. GetValue takes
                // null as the instance because the fields are static, and reading a field this way
                // first runs the type's initializers if they have not yet run.
                return typeof(ThemeNames)
                    .GetField(variableName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)?
                    .GetValue(null).ToString();
            }
            /// <summary>
            /// These initializers read the localization dictionary once, when the type is
            /// initialized, so the keys theme1 to theme12 must be present by then. With no static
            /// constructor, the runtime may run them at any point before the first field access.
            /// The fields keep those strings until they are assigned again, so a later language
            /// switch does not reach them on its own.
            /// </summary>
            public static string Theme1 = LocalizationManager.DictionaryLanguages["theme1"];
            public static string Theme2 = LocalizationManager.DictionaryLanguages["theme2"];
            public static string Theme3 = LocalizationManager.DictionaryLanguages["theme3"];
            public static string Theme4 = LocalizationManager.DictionaryLanguages["theme4"];
            public static string Theme5 = LocalizationManager.DictionaryLanguages["theme5"];
            public static string Theme6 = LocalizationManager.DictionaryLanguages["theme6"];
            public static string Theme7 = LocalizationManager.DictionaryLanguages["theme7"];
            public static string Theme8 = LocalizationManager.DictionaryLanguages["theme8"];
            public static string Theme9 = LocalizationManager.DictionaryLanguages["theme9"];
            public static string Theme10 = LocalizationManager.DictionaryLanguages["theme10"];
            public static string Theme11 = LocalizationManager.DictionaryLanguages["theme11"];
            public static string Theme12 = LocalizationManager.DictionaryLanguages["theme12"];
        }

        /// <summary>
        /// Achievement IDs. Many values are shortened forms of the member name, such as
        /// AsTheCrowFlies holding "CrowFlies" and DavyJonesLocker holding "DaJoLocker", so search
        /// by value when matching an ID that comes from outside.
        /// </summary>
        public static class Achievements
        {
            public const string LetsGetItOn = "GetItOn";

            /// <summary>
            /// Twelve per-track IDs, in the same order as the per-track groups in
            /// CounterAchievements, from Adrift through Eternal.
            /// </summary>
            public const string Adrift = "Adrift";
            public const string HighTide = "HighTide";
            public const string AsTheCrowFlies = "CrowFlies";
            public const string BaleOut = "BaleOut";
            public const string AfternoonWatch = "AftWatch";
            public const string CutAndRun = "CutRun";
            public const string DeepSix = "DeepSix";
            public const string CruisingSpeed = "CruiSpeed";
            public const string FeelingBlue = "FeelBlue";
            public const string DavyJonesLocker = "DaJoLocker";
            public const string SeaBreeze = "SeaBreeze";
            public const string EternalBeat = "EternalBeat";

            public const string OneMoreTime = "OneMore";
            public const string Closer = "Closer";
            public const string ThatsWhatFriendsAreFor = "FriendsFor";
            public const string JustTheWayYouAre = "WayYouAre";
            /// <summary>
            /// Name and value point different ways here: WhatsGoingOn holds "Die10Times", while
            /// CounterAchievements.Die10Times holds "DieTimes_10", so the two are not
            /// interchangeable.
            /// </summary>
            public const string WhatsGoingOn = "Die10Times";
            public const string RingOfFire = "RingFire";
            public const string BornToRun = "BornRun";
            public const string ThatsAllRight = "AllRight";
            public const string StairwayToHeaven = "StairHeaven";
            public const string TossinAndTurnin = "TossTurn";
            public const string TrulyMadlyDeeply = "MadDeep";
            public const string RollingInTheDeep = "RollDeep";
            public const string ItTakesTwo = "TakesTwo";
            public const string Physical = "Physical";
            public const string GoodVibrations = "GoodVibes";
            public const string BlurredLines = "BlurLine";
            public const string BlueInGreen = "BlueGreen";
            public const string PurpleHaze = "PurpleHaze";
            /// <summary>
            /// A value may begin with a digit, as here and in TwoOneOneTwo ("2112"); it is only
            /// string content, not an identifier.
            /// </summary>
            public const string NinetyNineProblems = "99Problems";
            public const string AnotherOneBitesTheDust = "BiteDust";
            public const string ItsAllInTheGame = "AllInGame";
            public const string TwoOneOneTwo = "2112";
            public const string Crazy = "Crazy";
            public const string BoomBoomPow = "BoomPow";
            public const string IWalkTheLine = "WalkLine";
            public const string GreatBallsOfFire = "BallsOfFire";
            public const string TooClose = "TooClose";
            public const string StayinAlive = "StayAlive";
            public const string Smooth = "Smooth";
            public const string Help = "Help";
            public const string TheTwist = "Twist";
            public const string NotEnough = "NotEnough";
            public const string Respect = "Respect";
        }

        /// <summary>
        /// Beat names and the animation names used for beats. BeatA, BeatB, BeatR and BeatD use the
        /// same letters as Enemies.TypeA, TypeB, TypeR and TypeD.
        /// </summary>
        public static class Beats
        {
            public const string BeatA = "BeatA";
            public const string BeatB = "BeatB";
            public const string BeatBTail = "BeatBTail";
            public const string BeatR = "BeatR";
            public const string BeatD = "BeatD";
            public const string BeatDSingle = "BeatDSingle";
            /// <summary>
            /// AnimationDanger is the only animation value in this class without a leading
            /// underscore, so keep each string exactly as it is, underscore included, when editing.
            /// </summary>
            public const string AnimationSpree = "_Break_Spree";
            public const string AnimationPerfect = "_Break_Perfect";
            public const string AnimationGood = "_Break_Good";
            public const string AnimationGoodDual = "_Break_GoodDual";
            public const string AnimationGoodLonely = "_Break_GoodLonely";
            public const string AnimationPerfectDual = "_Break_PerfectDual";
            public const string AnimationPerfectLonely = "_Break_PerfectLonely";
            public const string AnimationSpreeDual = "_Break_SpreeDual";
            /// <summary>
            /// Same text as Cones.AnimationIdle ("_Idle"), so comparing against the string alone
            /// cannot tell a beat's idle from a cone's.
            /// </summary>
            public const string AnimationIdle = "_Idle";
            public const string AnimationDanger = "Beat_Danger";
            public const string Wave = "_Wave";
            public const string Miss = "_Miss";
            public const string Disappear = "_Disappear";
            public const string Appear = "_Appear";
            public const string AppearSingle = "_AppearSingle";
            public const string DisappearSingle = "_DisappearSingle";
        }

        /// <summary>
        /// Five compass names, each value repeating its member name exactly.
        /// </summary>
        public static class Compasses
        {
            public const string Compass1 = "Compass1";
            public const string Compass2 = "Compass2";
            public const string Compass3 = "Compass3";
            public const string Compass4 = "Compass4";
            public const string Compass5 = "Compass5";
        }

        /// <summary>
        /// Cone animation names. AnimationFlow and AnimationFlowSpree differ only by the "_Spree"
        /// ending, so a StartsWith test on "_Flow" matches both.
        /// </summary>
        public static class Cones
        {
            public const string AnimationTransition = "_Transition";
            public const string AnimationIdle = "_Idle";
            public const string AnimationFlow = "_Flow";
            public const string AnimationFlowSpree = "_Flow_Spree";
        }

        /// <summary>
        /// SwitchPro holds the display text "Pro Controller", with its space.
        /// </summary>
        public static class Controllers
        {
            public const string SwitchPro = "Pro Controller";
            /// <summary>
            /// Some input labels are raw button names (StartButton is "Button 8", BackButton is
            /// "Button 9") while others are display names. Trigger, Bumper, Button, Stick, Axis and
            /// the four directions are single words such as "Shoulder" or "Right".
            /// </summary>
            public static class Inputs
            {
                public const string StartButton = "Button 8";
                public const string StartName = "Start";
                public const string ViewName = "View";
                public const string MenuName = "Menu";
                public const string BackButton = "Button 9";
                public const string BackName = "Back";
                public const string SelectButton = "Select";
                public const string OptionsButton = "Options";
                public const string ShareButton = "Share";
                /// <summary>
                /// MinusButton and PlusButton include the word "Button" in their values, unlike
                /// SelectButton, OptionsButton and ShareButton, which hold just "Select", "Options"
                /// and "Share".
                /// </summary>
                public const string MinusButton = "Minus Button";
                public const string PlusButton = "Plus Button";
                public const string Trigger = "Trigger";
                public const string Bumper = "Shoulder";
                public const string Button = "Button";
                public const string Stick = "Stick";
                public const string Axis = "Axis";
                public const string Right = "Right";
                public const string Left = "Left";
                public const string Down = "Down";
                public const string Up = "Up";
                public const string R2 = "R2";
                public const string L2 = "L2";
            }
        }

        /// <summary>
        /// Counter keys, kept apart from the Achievements IDs. Several members share a name with
        /// one there but not its value: Achievements.OneMoreTime is "OneMore", while here it is
        /// "OneMoreTime".
        /// </summary>
        public static class CounterAchievements
        {
            /// <summary>
            /// Some values carry a number after a name and an underscore, as in "DieTimes_10". The
            /// number is part of the key, so edit the whole string.
            /// </summary>
            public const string Die10Times = "DieTimes_10";
            public const string Hit10Times = "HitTimes_10";
            public const string DestroyBlueEnemies = "Blue_1500";
            public const string DestroyGreenEnemies = "Green_20";
            public const string DestroyPinkEnemies = "Pink_20";
            public const string DestroyEnemies = "DestroyEnemies";
            public const string DestroyPairs = "DestroyPairs";

            /// <summary>
            /// One Plays key per track, in the same twelve-track order as the next group and as
            /// Achievements.
            /// </summary>
            public const string AdriftPlays = "AdriftPlays";
            public const string HighTidePlays = "HighTidePlays";
            public const string AsTheCrowPlays = "AsTheCrowPlays";
            public const string BaleOutPlays = "BaleOutPlays";
            public const string AfternoonPlays = "AfternoonPlays";
            public const string CutAndRunPlays = "CutAndRunPlays";
            public const string DeepSixPlays = "DeepSixPlays";
            public const string CruisingPlays = "CruisingPlays";
            public const string FeelingPlays = "FeelingPlays";
            public const string DavyPlays = "DavyPlays";
            public const string SeaBreezePlays = "SeaBreezePlays";
            public const string EternalPlays = "EternalPlays";

            /// <summary>
            /// Per-track keys. Adrift, HighTide, BaleOut, DeepSix and SeaBreeze have the same
            /// values as the Achievements members, while the other seven differ: Cruising here is
            /// "Cruising", but Achievements.CruisingSpeed is "CruiSpeed".
            /// </summary>
            public const string Adrift = "Adrift";
            public const string HighTide = "HighTide";
            public const string AsTheCrow = "AsTheCrow";
            public const string BaleOut = "BaleOut";
            public const string Afternoon = "Afternoon";
            public const string CutAndRun = "CutAndRun";
            public const string DeepSix = "DeepSix";
            public const string Cruising = "Cruising";
            public const string Feeling = "Feeling";
            public const string Davy = "Davy";
            public const string SeaBreeze = "SeaBreeze";
            public const string Eternal = "Eternal";
            /// <summary>
            /// In this group each value equals its member name. For example, StayingAlive is
            /// "StayingAlive", whereas Achievements.StayinAlive is "StayAlive".
            /// </summary>
            public const string NotEnough = "NotEnough";
            public const string BlurredLines = "BlurredLines";
            public const string Help = "Help";
            public const string OneMoreTime = "OneMoreTime";
            public const string TooClose = "TooClose";
            public const string TheTwist = "TheTwist";
            public const string StayingAlive = "StayingAlive";
            public const string Smooth = "Smooth";
            public const string LetsGetItOn = "LetsGetItOn";
            public const string ThatsWhatFriendsAreFor = "ThatsWhatFriendsAreFor";
            public const string JustTheWayYouAre = "JustTheWayYouAre";
            public const string StairwayToHeaven = "StairwayToHeaven";
            public const string ThatsAllRight = "ThatsAllRight";
            public const string BornToRun = "BornToRun";
            public const string TossinAndTurnin = "TossinAndTurnin";
            public const string TrulyMadlyDeeply = "TrulyMadlyDeeply";
            public const string RollingInTheDeep = "RollingInTheDeep";

            public const string AllAchievements = "AllAchievements";
        }

        /// <summary>
        /// CycleDetector carries no direction, while the other three add East, South or West to the
        /// same base.
        /// </summary>
        public static class Detectors
        {
            public const string CycleDetector = "CycleDetector";
            public const string EastCycleDetector = "EastCycleDetector";
            public const string SouthCycleDetector = "SouthCycleDetector";
            public const string WestCycleDetector = "WestCycleDetector";
        }

        /// <summary>
        /// InPool holds "Beat", which differs from its member name.
        /// </summary>
        public static class Enemies
        {
            public const string InPool = "Beat";
            /// <summary>
            /// The letters map to numbers in order: TypeA is "EnemyType1_", TypeB uses 2, TypeR
            /// uses 3 and TypeD uses 4. Each value ends with an underscore.
            /// </summary>
            public const string TypeA = "EnemyType1_";
            public const string TypeB = "EnemyType2_";
            public const string TypeR = "EnemyType3_";
            public const string TypeD = "EnemyType4_";
            public const string EnemySpline = "EnemyBSpline";
        }

        public static class GameObjects
        {
            /// <summary>
            /// Unity appends this suffix to the name of an object made by Object.Instantiate, so
            /// cloning "Beat" gives "Beat(Clone)".
            /// </summary>
            public const string InstantiatedClone = "(Clone)";
        }

        /// <summary>
        /// Object names in the in-game scene. GameManager is lower case with a leading underscore
        /// ("_gamemanager"), and EnemyHolder holds "EnemiesHolder", so copy values exactly.
        /// </summary>
        public static class IngameScene
        {
            public const string GameManager = "_gamemanager";
            public const string Referencer = "Referencer";
            public const string AudioReferencer = "AudioReferencer";
            public const string RadarBase = "RadarBase";
            public const string EnemyHolder = "EnemiesHolder";
            public const string LeaderboardFetcher = "LeaderboardFetcher";
            public const string RhythmController = "RhythmController";
            public const string BeatRepresentationPool = "BeatRepresentationPool";
            public const string Localization = "Localization";
            public const string DatabaseManager = "DatabaseManager";
            public const string Canvas = "Canvas";
        }

        /// <summary>
        /// LockedImage holds "LockImage", not its member name.
        /// </summary>
        public static class MenuThemeSelector
        {
            public const string LockedImage = "LockImage";
        }

        public static class Platforms
        {
            /// <summary>
            /// Each value has a leading and a trailing space, as in " Xbox One ". Comparing with
            /// the trimmed "Xbox One" fails, and concatenation keeps the spaces.
            /// </summary>
            public const string AndroidIos = " Android & iOS ";
            public const string PS4 = " PlayStation 4 ";
            public const string Switch = " Nintendo Switch ";
            public const string Xbox = " Xbox One ";
        }

        /// <summary>
        /// Scene names. RankingScene holds "Ranking", GameplayDemo holds "GameplayVideoScene", and
        /// Preload holds "_preload", so use the value, not the member name, wherever a scene name
        /// is expected.
        /// </summary>
        public static class Scenes
        {
            public const string Preload = "_preload";
            public const string MainMenu = "MainMenu";
            public const string SynchronizeSound = "SynchronizeSound";
            public const string LoadScreen = "LoadScreen";
            public const string SonarScene = "SonarScene";
            public const string RankingScene = "Ranking";
            public const string Credits = "Credits";
            public const string GameplayDemo = "GameplayVideoScene";
            public const string Tutorial = "Tutorial";
        }

        public static class Skins
        {
            /// <summary>
            /// The value is just "skin_", ending in an underscore.
            /// </summary>
            public const string SonarSkinBase = "skin_";
        }
    }
}
