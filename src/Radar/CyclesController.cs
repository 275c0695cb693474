/*
 * Counts radar laps from trigger hits by the object named "Metronome". There is one instance per
 * detector, told apart by its GameObject name. The detector named "CycleDetector" is the main one:
 * its first pass loads the next cycle's beats and generates enemies, and its later passes raise
 * the next-lap event and regenerate enemies. "SouthCycleDetector" advances the beat index and
 * loads cycle beats, while the other detectors only count. Song end, game end and a new tutorial
 * spin reset the counters through dispatcher events.
 */
using Enemies;
using Game;
using Koreographer;
using Music;
using Player;
using UnityEngine;
using core.utilities;

namespace Radar
{
    public class CyclesController : MonoBehaviour
    {
        public RhythmEnemyController RhythmEnemyController;
        public EnemyGeneration EnemiesGenerator;
        public ThemeManager ThemeManager;
        public NextTheme NextTheme;
        public ObjectReference ObjectReference;

        /// <summary>
        /// Laps seen by this detector; 0 means nothing has been loaded since the last reset.
        /// </summary>
        public int Cycle;

        /// <summary>
        /// Beat index passed to SetNewCycleBeats. It grows by NumberOfBeatsPerSpin per step, and
        /// each detector instance keeps its own.
        /// </summary>
        private int _cycleIndex;
        private string _cycleName;
        private bool _songEnded;
        private PlayerManager _playerManager;
        private GameManager _gameManager;
        /// <summary>
        /// Set by a tutorial spin reset. On the main detector it sends later passes to the lap
        /// branch. Any other detector clears it with one more reset on its next pass.
        /// </summary>
        private bool _resetForTutorial;

        private void Start()
        {
            core.EventDispatcher.SongEndedEvent += EndSongReset;
            core.EventDispatcher.GameEndedEvent += EndSongReset;
            
            core.EventDispatcher.SetNewSpinEvent += TutorialReset;

            _cycleName = gameObject.name;

            _playerManager = Finder.FindPlayerManager();
            _gameManager = FindObjectOfType<GameManager>();

            ResetCycles();
        }

        private void OnDestroy()
        {
            core.EventDispatcher.SongEndedEvent -= EndSongReset;
            core.EventDispatcher.GameEndedEvent -= EndSongReset;
            
            
            core.EventDispatcher.SetNewSpinEvent -= TutorialReset;
        }

        /// <summary>
        /// Resets this detector. The main detector also returns all beats to the pool, initializes
        /// the theme if needed, loads the first cycle and regenerates enemies at once, without
        /// waiting for the metronome.
        /// </summary>
        private void TutorialReset()
        {
            _resetForTutorial = true;
                
            ResetCycles();
            
            if (_cycleName == "CycleDetector")
            {
                ObjectReference.EnemiesHolder.GetComponent<EnemyGeneration>().AssignAllBeatsToPool();
                ResetForNewSong();
                SetCycles();
                BuildEnemies();
            }
        }
        
        private void ResetCycles()
        {
            Cycle = 0;
            _cycleIndex = 0;
            
            // Only the main detector sets the generator's comparison time, taken from the compass
            // length.
            if (_cycleName == "CycleDetector")
                EnemiesGenerator.TimeToCompare = (float) RhythmEnemyController.GetCompassLength();
        }

        /// <summary>
        /// Keeps the counters when a Default-mode run in the sonar scene moves on to an unlocked
        /// next theme; any other song or game end resets them.
        /// </summary>
        private void EndSongReset()
        {
            if (_gameManager.OnScene == "SonarScene" && _gameManager.GetModePlaying() == "Default" &&
                NextTheme.NextThemeIsUnlocked)
                return;
            
            ResetCycles();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.name != "Metronome")
                return;

            OnCycleDetector();
        }

        private void OnCycleDetector()
        {
            if (_resetForTutorial && _cycleName != "CycleDetector")
            {
                _resetForTutorial = false;
                ResetCycles();
            }
                

            // A finished song resets the counters first on this pass. Unless the tutorial flag is
            // set, the main detector then takes its first-pass branch and loads the new song's
            // first cycle.
            if (ThemeManager.SongEnded)
            {
                _songEnded = true;
                Debug.Log("*----------------------------------------------Reseting cycles");
                ResetCycles();
                ResetForNewSong();
            }

            if (_cycleName == "CycleDetector")
            {
                if (_songEnded)
                {
                    Debug.Log("*----------------------------------------------Reseting tracks");
                    _songEnded = false;
                }

                if (Cycle == 0 && !_resetForTutorial)
                {
                    SetCycles();
                    BuildEnemies();
                }
                else
                {
                    // The beat audio detectors are switched off as the count moves from lap 1 to
                    // lap 2.
                    if (Cycle == 1)
                    {
                        ObjectReference.BeatAudioDetectors.SetActive(false);
                    }
                    
                    Cycle++;
                    core.EventDispatcher.OnNextLap();
                    BuildEnemies();
                }
            }
            else
            {
                // With 16 beats per spin, South's first pass moves the index from 0 to 16 here and
                // to 32 in SetCycles, so beats load from 32. Each later pass adds only 16.
                if (Cycle == 0)
                    _cycleIndex += RhythmEnemyController.NumberOfBeatsPerSpin;

                if (_cycleName == "SouthCycleDetector")
                    SetCycles();
                else
                    Cycle++;
            }
        }

        /// <summary>
        /// The rhythm lists are reset and the theme initialized only when the theme is not already
        /// initialized; otherwise the call does nothing.
        /// </summary>
        private void ResetForNewSong()
        {
            if (RhythmEnemyController.ThemeInitialized)
                return;

            RhythmEnemyController.ResetAllLists();
            RhythmEnemyController.InitializeTheme();
        }

        /// <summary>
        /// Counts a lap and advances the index by one spin, or by two during the final theme
        /// transition, before loading that cycle's beats.
        /// </summary>
        private void SetCycles()
        {
            Cycle++;

            if (NextTheme.IsFinalThemeTransition)
                _cycleIndex += RhythmEnemyController.NumberOfBeatsPerSpin;

            _cycleIndex += RhythmEnemyController.NumberOfBeatsPerSpin;
            
            NewCycle();
        }

        /// <summary>
        /// The three per-cycle lists are cleared before the beats for the new index are loaded.
        /// </summary>
        private void NewCycle()
        {
            RhythmEnemyController.BeatsPerCycle.Clear();
            RhythmEnemyController.BeatsPerCycleTracks.Clear();
            RhythmEnemyController.BeatsPerCycleID.Clear();

            RhythmEnemyController.SetNewCycleBeats(_cycleIndex);
        }

        private void BuildEnemies()
        {
            UpdateEnemiesInScene();
            EnemiesGenerator.GenerateEnemies();
        }

        /// <summary>
        /// Pooled enemies are skipped; every other enemy refreshes its sector before new enemies
        /// are generated.
        /// </summary>
        private void UpdateEnemiesInScene()
        {
            for (var i = 0; i < EnemiesGenerator.BeatsInRadar.Count; ++i)
            {
                var enemy = EnemiesGenerator.BeatsInRadar[i];
                if(!enemy.InPool)
                    enemy.UpdateInternalSector();
            }
        }

        private void RepositionCurrentEnemies(string cycleDetector)
        {
            var quarter = 0;

            switch (cycleDetector)
            {
                case "EastCycleDetector":
                    quarter = 4;
                    break;
                case "SouthCycleDetector":
                    quarter = 1;
                    break;
                case "WestCycleDetector":
                    quarter = 2;
                    break;
                case "CycleDetector":
                    quarter = 3;
                    break;
            }

            var lastEnemies =
                EnemiesHelper.FindEnemiesInQuarter(EnemiesGenerator.BeatsInRadar, quarter);

            EnemiesGenerator.RepositionEnemies(lastEnemies);
        }
    }
}
