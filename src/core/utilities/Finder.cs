/*
 * Static lookups that locate scene components on demand, without caching, so every call searches
 * the scene again. Two strategies are used. Some methods use Object.FindObjectOfType, which scans
 * the active loaded objects and returns the first instance of the type or null. The others use
 * GameObject.Find on a fixed object name and then GetComponent. The ?. operator lets a missing
 * object give null rather than throw, because GameObject.Find returns a true null when nothing
 * matches. Several finders share one host name, so renaming or splitting those scene objects
 * breaks every finder that uses that name.
 */
using core.objects;
using Koreographer;
using Music;
using Player;
using Radar;
using Rewired.UI.ControlMapper;
using SonicBloom.Koreo;
using Steamworks;
using UnityEngine;

namespace core.utilities
{
    public static class Finder
    {
        /// <summary>
        /// FindObjectOfType skips inactive objects, and if several instances exist, which one comes
        /// back is not specified here; callers should expect one per scene.
        /// </summary>
        public static PlayerManager FindPlayerManager()
        {
            return Object.FindObjectOfType<PlayerManager>();
        }

        public static PlayerSaveManager FindSaveManager()
        {
            return Object.FindObjectOfType<PlayerSaveManager>();
        }

        public static Menus.MenuSelectionsManager FindSelectionsManager()
        {
            return Object.FindObjectOfType<Menus.MenuSelectionsManager>();
        }

        public static Game.InputManager FindInputManager()
        {
            return Object.FindObjectOfType<Game.InputManager>();
        }

        public static ControlMapper FindControlMapper()
        {
            return Object.FindObjectOfType<ControlMapper>();
        }
        
        public static Game.UI.ControlsMapperReference FindControlMapperReference()
        {
            return Object.FindObjectOfType<Game.UI.ControlsMapperReference>();
        }
        
        public static Game.GameManager FindGameManager()
        {
            // The "_gamemanager" object must carry GameManager, ScoreManager, AudioManager,
            // SongManager and PauseController; each finder below reads one of them from it.
            return GameObject.Find("_gamemanager")?.GetComponent<Game.GameManager>();
        }

        public static Menus.LoadScene FindLoadScene()
        {
            return Object.FindObjectOfType<Menus.LoadScene>();
        }

        public static ScoreManager FindScoreManager()
        {
            return GameObject.Find("_gamemanager")?.GetComponent<ScoreManager>();
        }

        public static Game.AudioManager FindAudioManager()
        {
            return GameObject.Find("_gamemanager")?.GetComponent<Game.AudioManager>();
        }

        public static Game.SongManager FindSongManager()
        {
            return GameObject.Find("_gamemanager")?.GetComponent<Game.SongManager>();
        }

        public static Game.PauseController FindPauseController()
        {
            return GameObject.Find("_gamemanager")?.GetComponent<Game.PauseController>();
        }
        
        public static Game.PlayerSettingsController FindPlayerSettingsController()
        {
            // Looked up on the "Localization" object, not on "_gamemanager".
            return GameObject.Find("Localization")?.GetComponent<Game.PlayerSettingsController>();
        }

        public static MetronomeDetector FindMetronomeDetector()
        {
            return Object.FindObjectOfType<MetronomeDetector>();
        }

        public static Enemies.EnemyGeneration FindEnemiesHolder()
        {
            return Object.FindObjectOfType<Enemies.EnemyGeneration>();
        }

        public static Game.VfxAnimationsPlayer FindVfxManager()
        {
            return Object.FindObjectOfType<Game.VfxAnimationsPlayer>();
        }

        public static Game.ObjectReference FindObjectReference()
        {
            // "Referencer" carries both ObjectReference and ThemeReferencer.
            return GameObject.Find("Referencer")?.GetComponent<Game.ObjectReference>();
        }

        public static ThemeReferencer FindThemeReferencer()
        {
            return GameObject.Find("Referencer")?.GetComponent<ThemeReferencer>();
        }

        public static Game.AudioReference FindAudioReference()
        {
            // "AudioReferencer" carries both AudioReference and SynchronizingController.
            return GameObject.Find("AudioReferencer")?.GetComponent<Game.AudioReference>();
        }
        
        public static SynchronizingController FindSynchronizingController()
        {
            return GameObject.Find("AudioReferencer")?.GetComponent<SynchronizingController>();
        }
        
        public static RhythmEnemyController FindRhythmController()
        {
            // "RhythmController" carries both RhythmEnemyController and ClipController.
            return GameObject.Find("RhythmController")?.GetComponent<RhythmEnemyController>();
        }
        
        public static ClipController FindClipController()
        {
            return GameObject.Find("RhythmController")?.GetComponent<ClipController>();
        }
        
        public static RadarBase FindRadarBase()
        {
            // Returns null if "RadarBase" is absent or has no RadarBase component.
            return GameObject.Find("RadarBase")?.GetComponent<RadarBase>();
        }
        
        public static Transform FindEnemyHolder()
        {
            // Returns the holder's Transform itself, not a component placed on it.
            return GameObject.Find("EnemiesHolder")?.transform;
        }
        
        public static Transform FindCanvas()
        {
            // GetComponent<Transform> gives the same Transform as .transform; the ?. keeps a
            // missing "Canvas" as null.
            var uiCanvas = GameObject.Find("Canvas");
            return uiCanvas?.GetComponent<Transform>();
        }
        
        public static FetchLeaderboardEntries FindLeaderboardFetcher()
        {
            // Only an active object named "LeaderboardFetcher" is found, since GameObject.Find
            // ignores inactive objects.
            return GameObject.Find("LeaderboardFetcher")?.GetComponent<FetchLeaderboardEntries>();
        }
        
        #region Database Finders

        /// <summary>
        /// All five database finders read from the single "DatabaseManager" object, so each of
        /// these components must be attached there.
        /// </summary>
        public static Game.Database.PlayersInserter FindPlayersInserter()
        {
            return GameObject.Find("DatabaseManager")?.GetComponent<Game.Database.PlayersInserter>();
        }
        
        public static Game.Database.PlayersLoader FindPlayersLoader()
        {
            return GameObject.Find("DatabaseManager")?.GetComponent<Game.Database.PlayersLoader>();
        }
        
        public static Game.Database.PlayersChecker FindPlayersChecker()
        {
            return GameObject.Find("DatabaseManager")?.GetComponent<Game.Database.PlayersChecker>();
        }
        
        public static Game.Database.SecurityKeyChecker FindSecurityKeyChecker()
        {
            return GameObject.Find("DatabaseManager")?.GetComponent<Game.Database.SecurityKeyChecker>();
        }
        
        public static Game.Database.PlayersUpdater FindPlayersUpdater()
        {
            return GameObject.Find("DatabaseManager")?.GetComponent<Game.Database.PlayersUpdater>();
        }
        
        #endregion
    }
}
