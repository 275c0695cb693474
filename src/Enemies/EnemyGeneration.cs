/*
 * Turns each radar cycle's beat events into enemies on the radar, reusing EnemyBehavior objects
 * from a pool. GenerateEnemies clears the per-cycle state, then runs every event through
 * EnemySpawn. EnemySpawn picks a prefab into _enemyTypeToSpawn (and a chain part into _enemyBPart)
 * and rolls a spawn chance. SetEnemy then places a pooled beat, and SendInfoToEnemy reads those
 * same fields, so each check must run right before its own spawn. Payloads above 300 are parked
 * and judged after the main loop. Linked B parts are chained from a head to a tail under one
 * container, and RepositionEnemies snaps existing enemies to nearby beat times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core;
using core.configs;
using core.utilities;
using DG.Tweening;
using Game;
using Koreographer;
using Music;
using Player;
using Radar;
using SonicBloom.Koreo;
using tk2dRuntime.TileMap;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Enemies
{
    public class EnemyGeneration : core.MonoBehaviourBase 
    {
        //components
        public int TotalEnemiesSpawned;
        /// <summary>
        /// Beat sections per radar spin. It is reloaded from
        /// RhythmEnemyController.NumberOfBeatsPerSpin in Start and at each GenerateEnemies, and
        /// used both to place beats and to move them in RepositionEnemies.
        /// </summary>
        public int SectionsPerCycle;
        public RhythmEnemyController RhythmEnemyController;
        /// <summary>
        /// Grows by one radar spin each time a cycle has fewer than two events, since no enemies
        /// are placed for such a cycle.
        /// </summary>
        public float TimeToCompare;
        /// <summary>
        /// Counted in beats. SetClearedInfo turns it into seconds in _differenceToRepositionTime.
        /// </summary>
        public float DistanceToRepositionInTime;
        public ThemeManager ThemeManager;

        public TrackProbability TrackProbability;
        public GameObject EnemyBContainer;
        public GameObject EnemyRContainer;
        public ArcGeneration ArcGeneration;
        public Transform BeatsPoolContainer;
        public List<tk2dSpriteCollectionData> BeatTypesSpriteCollections;
        /// <summary>
        /// Idle beats. GetBeatFromPool hands out the first entry. A beat moves between this list
        /// and BeatsInRadar through AssignPoolBeatToRadar and AssignBeatBackToPool.
        /// </summary>
        public List<EnemyBehavior> BeatsPool;
        public List<EnemyBehavior> BeatsInRadar;

        /// <summary>
        /// Prefab chosen by the latest spawn check. SetEnemy and GetBeatFromPool read it, so it
        /// must be set just before each SetEnemy call. Its name decides the sprite set in
        /// SetupBeatByType.
        /// </summary>
        private GameObject _enemyTypeToSpawn;
        /// <summary>
        /// Chain part of the latest B payload ("head", "body", "tail" and their variants). Every
        /// IsEnemyBPayload call clears it, and SendInfoToEnemy and SendInfoEnemyB read it.
        /// </summary>
        private string _enemyBPart;
        private string _enemyRPart;
        private RadarBase _radarBase;
        private ObjectReference _objectReference;
        private ClipController _clipController;
        
        //Consts
        private const float SpawnWaitTime = 1.75f;
        /// <summary>
        /// Times judged to spawn in the current cycle. AddBeatToSpawn keeps the entries unique, and
        /// the neighbour checks look them up by exact float match.
        /// </summary>
        private readonly List<float> _beatTimesSpawned = new List<float>();
        /// <summary>
        /// Payload magnitude, above 300, for each beat time whose spawn is deferred to
        /// BringLeftoverEnemies.
        /// </summary>
        private readonly Dictionary<float, int> _beatTimesWaitingSpawn = new Dictionary<float, int>();
        /// <summary>
        /// The type chosen for each waiting beat time, from its own payload.
        /// </summary>
        private readonly Dictionary<float, GameObject> _beatTypesWaitingSpawn = new Dictionary<float, GameObject>();
        /// <summary>
        /// How far into _beatTimesWaitingSpawn BringLeftoverEnemies has got; reset to 0 each cycle.
        /// </summary>
        private int _indexLeftoverBeats;
        /// <summary>
        /// Pairs of track (Key) and beat ID (Value), searched by ID in GetTrackBeatIsFrom.
        /// </summary>
        private List<KeyValuePair<int, int>> _beatTracks = new List<KeyValuePair<int, int>>();
        /// <summary>
        /// Pairs of beat ID (Key) and beat time (Value). BringEnemiesToRadar reads it by the same
        /// index as the cycle's event list, so both lists must line up.
        /// </summary>
        private List<KeyValuePair<int, float>> _beatIDs = new List<KeyValuePair<int, float>>();
        /// <summary>
        /// Cleared to -1 by EnemyExistsInLastEvent and EnemyExistsInFutureEvent before each search,
        /// set when they find a spawned neighbour. Both of those checks test it against -1.
        /// </summary>
        private float _lastEventTime = -1f;
        /// <summary>
        /// Decremented for each placed beat, so each beat sorts lower than the one before: -1, -2,
        /// -3 after a reset. ResetLayeringCounter puts it back to 0.
        /// </summary>
        private int _lastLayerOrder;
        /// <summary>
        /// Largest gap, in seconds, between an enemy's shifted time and a beat for
        /// RepositionEnemies to snap the enemy to that beat.
        /// </summary>
        private float _differenceToRepositionTime;
        /// <summary>
        /// Where FullReset parks a beat when it goes back to the pool.
        /// </summary>
        private readonly Vector3 _poolPosition = new Vector3(-100f, -100f, 0f);
        /// <summary>
        /// Radar positions of the current B chain, head first. They are handed to DrawSplineEnemyB
        /// when the tail arrives.
        /// </summary>
        private List<Vector3> _headPositions = new List<Vector3>();
        /// <summary>
        /// Parent for the body and tail parts of the current B chain. HandleHeadPart sets it to the
        /// head's new container, and SetClearedInfo sets it back to this object each cycle.
        /// </summary>
        private Transform _containerEnemyBTransform;
        private Transform _containerEnemyRTransform;
        private GameObject _containerEnemyRGo;
        /// <summary>
        /// Head of the B chain being built. While it is null, body and tail parts are not linked to
        /// anything.
        /// </summary>
        private EnemyBehavior _headEnemyB;

        /// <summary>
        /// Every beat time across all tracks, true where any track has an event there. It is used
        /// to find the nearest real event before or after a time.
        /// </summary>
        private Dictionary<float, bool> _allDataBeats = new Dictionary<float, bool>();
        private PlayerManager _playerManager;
        private GameManager _gameManager;
        /// <summary>
        /// True until a beat has been marked as the first enemy. A song ending sets it again; a
        /// failed attack or that marking clears it.
        /// </summary>
        private bool _firstTimePicking;
        /// <summary>
        /// Set in Start when the game manager's OnScene is "Tutorial". Payloads then pick fixed
        /// spawns instead of rolling chances.
        /// </summary>
        private bool _onTutorial;

        private void Awake()
        {
            // Both handlers are removed again in OnDestroy, so the dispatcher keeps no reference
            // to a destroyed object.
            EventDispatcher.SongEndedEvent += ResetFirstPickFlag;
            EventDispatcher.AttackFailedEvent += DisableFirstPickFlag;
            // Pool setup starts here so that it is under way before Start and the first
            // GenerateEnemies.
            StartCoroutine(InitializeBeats(0));
        }

        private void OnDestroy()
        {
           EventDispatcher.SongEndedEvent -= ResetFirstPickFlag;
           EventDispatcher.AttackFailedEvent -= DisableFirstPickFlag;
        }

        //Enemy functions/// 
        private void Start()
        {
            // References are looked up here rather than in Awake. _allDataBeats is built once here
            // from all tracks and is not rebuilt per cycle.
            _radarBase = Finder.FindRadarBase();
            _objectReference = Finder.FindObjectReference();
            _clipController = Finder.FindClipController();
            _playerManager = Finder.FindPlayerManager();
            _gameManager = FindObjectOfType<GameManager>();
            SectionsPerCycle = RhythmEnemyController.NumberOfBeatsPerSpin;
            TotalEnemiesSpawned = 0;
            _firstTimePicking = true;

            //Backup for buggy scenario
            _allDataBeats = SetAllBeats();

            if (_gameManager.OnScene == "Tutorial") _onTutorial = true;
        }

        private void DisableFirstPickFlag()
        {
            _firstTimePicking = false;
        }
        
        private void ResetFirstPickFlag()
        {
            _firstTimePicking = true;
        }
        private System.Collections.IEnumerator InitializeBeats(int count)
        {
            // Initialises pooled beats one at a time. Each Init coroutine is awaited, then a new
            // coroutine starts for the next index. After the last beat, GarbageManager.Collect
            // runs once.
            yield return StartCoroutine(BeatsPool[count].Init());

            if (++count < BeatsPool.Count)
            {
                StartCoroutine(InitializeBeats(count));
            }
            else
            {
                GarbageManager.Collect();
            }
        }

        //Generate Enemies on positions given by Music Map
        public void GenerateEnemies()
        {
            // Clearing comes first, so even a cycle with fewer than two events drops the previous
            // cycle's spawned times, waiting beats and open B chain.
            SetClearedInfo();
            var enemies = RhythmEnemyController.BeatsPerCycle;
            _beatTracks = RhythmEnemyController.BeatsPerCycleTracks;
            _beatIDs = RhythmEnemyController.BeatsPerCycleID;
            
            // With zero or one event nothing is placed; the cycle only moves TimeToCompare on by
            // one radar spin.
            if(enemies.Count == 0 || enemies.Count == 1)
            {
                TimeToCompare += (float)RhythmEnemyController.GetRadarSpin();
                return;
            }
            
            BringEnemiesToRadar(enemies);
        }

        private void SetClearedInfo()
        {
            SectionsPerCycle = RhythmEnemyController.NumberOfBeatsPerSpin;
            // Converts the beat count into seconds, e.g. 0.5 beats at 0.5 s per beat gives 0.25 s.
            _differenceToRepositionTime = DistanceToRepositionInTime * (float)_clipController.BeatLengthInSeconds;
            _beatTimesSpawned.Clear();
            _beatTimesWaitingSpawn.Clear();
            _beatTypesWaitingSpawn.Clear();
            _indexLeftoverBeats = 0;
            // The open B chain is dropped: its head is forgotten and the chain container falls
            // back to this object.
            _containerEnemyBTransform = transform;
            _headEnemyB = null;
        }
        
        //Bring the enemy from the pool to the Radar
        private void BringEnemiesToRadar(IList<KeyValuePair<KoreographyEvent, float>> enemies)
        {
            // Events are judged in list order, so the neighbour checks for an event only see
            // decisions made for earlier events. Each event's ID comes from _beatIDs at the same
            // index. After the loop, the deferred beats get their turn in BringLeftoverEnemies.
            for (var i = 0; i < enemies.Count; i++)
            {
                var enemy = enemies[i];
                var enemyId = _beatIDs[i].Key;
                //filter useless beats
                if (!EnemySpawn(enemy.Key, enemy.Value, enemyId))
                {
                    continue;
                }

                //Spawn
                if (_onTutorial)
                {
                    // In the tutorial, the text payload picks fixed enemy pairs instead of
                    // SetEnemy's single spawn.
                    SetSpecialEnemyTutorial(enemy.Key, enemy.Value, enemyId);
                }
                else
                {
                    // _enemyTypeToSpawn was set by the EnemySpawn call just above.
                    SetEnemy(enemy.Value, enemyId, false, "");
                }
            }

            BringLeftoverEnemies();
        }

        private void BringLeftoverEnemies()
        {
            if (_beatTimesWaitingSpawn.Count == 0) return;
            
            // Starts from _indexLeftoverBeats, so entries that were already judged are not judged
            // again. The ID is the one of the waiting entry's time.
            for (int i = _indexLeftoverBeats; i < _beatTimesWaitingSpawn.Count; i++)
            {
                // ElementAt walks the dictionary on every pass. The ID is found by matching the
                // time, and FirstOrDefault gives ID 0 when nothing matches.
                var enemy = _beatTimesWaitingSpawn.ElementAt(i);
                var enemyId = _beatIDs.FirstOrDefault(x => x.Value.Equals(enemy.Key)).Key;
                _indexLeftoverBeats = i + 1;
                
                //filter useless beats
                if (!EnemyLeftoverSpawn(enemy.Value, enemy.Key)) continue;

                //Spawn
                _enemyTypeToSpawn = _beatTypesWaitingSpawn[enemy.Key];
                // The prefab comes from the value stored with this time, not from the last event
                // the main loop judged.
                SetEnemy(enemy.Key, enemyId, false, "");
            }
        }

        private bool EnemyLeftoverSpawn(int value, float time)
        {
            // Runs after the main loop, so the next real event in _allDataBeats has already been
            // decided. The beat needs that next event spawned and its own time not yet spawned. It
            // then spawns with a chance from the 301..400 band; e.g. value 350 passes for 50 of
            // the 99 draws 301..399.
            if (!EnemyExistsInFutureEvent(time)) //Is valid
            {
                return false;
            }

            if (TimeIsInSpawnedBeats(time)) //Is not already spawned
            {
                return false;
            }

            var spawned = CalculateProbability(301, 400, value);
            AddBeatToSpawn(spawned, time);
            
            return spawned;
        }

        //Set all data of the visual enemy representation
        private void SetEnemy(float enemyTime, int enemyId, bool enemyTutorial, string tutorialType)
        {
            // Places one pooled beat for enemyTime. The time maps to a section of the spin, the
            // section to an angle measured from RhythmEnemyController.FirstChange, and the angle
            // to a point on the radar circle. The beat is turned by the negated angle and starts
            // transparent, and SendInfoToEnemy fills in the rest.
            var sectionInArc = RadarUtils.GetSectionInArc(SectionsPerCycle, enemyTime);
            var angleInRadar = RadarUtils.AngleInRadar(RhythmEnemyController.FirstChange, SectionsPerCycle, sectionInArc);
            var enemyPosInRadar = RadarUtils.PlaceOnRadar(_radarBase.GetCenter(), angleInRadar, _radarBase.GetRadius());
            var positionInCircle = RadarUtils.GetBeatPositionSector(sectionInArc);
            var enemyQuarter = GetQuarterIn(enemyPosInRadar);
            
            //get beat from the pool quarter
            var beatToRadar = GetBeatFromPool(_enemyTypeToSpawn, enemyPosInRadar);
            var beatBehavior = beatToRadar.GetComponent<EnemyBehavior>();
            var beatSprite = beatBehavior.EnemySprite;

            var trackOriginated = GetTrackBeatIsFrom(enemyId);
            var angles = new Vector3(0, 0, (float)-angleInRadar);
            beatToRadar.transform.localRotation = Quaternion.Euler(angles);

            beatSprite.color = Colors.Transparent;
            // Each new beat sorts behind the one placed before it, and its compass mark gets the
            // same order.
            beatSprite.SortingOrder = --_lastLayerOrder;
            beatBehavior.CompassMarkScaling.Sprite.SortingOrder = beatSprite.SortingOrder;
            
            //Name gameObject's beat
            TextUtils.NameEnemyGameObjectQuarter(beatToRadar, enemyQuarter);
            
            SendInfoToEnemy(beatToRadar, angleInRadar, enemyPosInRadar, enemyQuarter, trackOriginated, enemyTime,
                positionInCircle, enemyTutorial, tutorialType);
            
        }

        private void SetSpecialEnemyTutorial(KoreographyEvent enemyKey, float enemyTime, int enemyId)
        {
            // Plain chain parts and "D100" spawn one enemy of the type EnemySpawnOnTutorial
            // already chose. Pair payloads spawn two enemies at the same time; the second gets
            // enemyTutorial true, which SendInfoToEnemy turns into sector 2 and the tutorial flag.
            // Unknown text spawns nothing, and an event without text spawns one enemy tagged
            // "100".
            if (enemyKey.HasTextPayload())
            {
                var txtEnemy = enemyKey.GetTextValue();

                if(txtEnemy == "head" || txtEnemy == "D100" || txtEnemy == "body" || txtEnemy == "tail")
                {
                    SetEnemy(enemyTime, enemyId,
                        false, txtEnemy);
                    return;
                }
                
                switch (txtEnemy)
                {
                    // Double B
                    case "OubleA":
                        // Each pair sets _enemyTypeToSpawn before each SetEnemy call because
                        // SetEnemy reads it.
                        _enemyTypeToSpawn = _objectReference.EnemyType1;
                        SetEnemy(enemyTime, enemyId, false, txtEnemy);
                        SetEnemy(enemyTime, enemyId, true, txtEnemy);
                        break;
                    // Double D
                    case "OubleD":
                        _enemyTypeToSpawn = _objectReference.EnemyType4;
                        SetEnemy(enemyTime, enemyId, false, txtEnemy);
                        SetEnemy(enemyTime, enemyId, true, txtEnemy);
                        break;
                    // B + D
                    case "ComboAD":
                        _enemyTypeToSpawn = _objectReference.EnemyType1;
                        SetEnemy(enemyTime, enemyId, false, txtEnemy);
                        _enemyTypeToSpawn = _objectReference.EnemyType4;
                        SetEnemy(enemyTime, enemyId, true, txtEnemy);
                        break;
                    // D + B
                    case "ComboDA":
                        _enemyTypeToSpawn = _objectReference.EnemyType4;
                        SetEnemy(enemyTime, enemyId, false, txtEnemy);
                        _enemyTypeToSpawn = _objectReference.EnemyType1;
                        SetEnemy(enemyTime, enemyId, true, txtEnemy);
                        break;
                    // B Hold Start Final
                    case "headAF":
                        // For "headAF" and "bodyAF", the type-2 enemy comes first and the type-1
                        // enemy second, the reverse of "headA" and "bodyA". In both orders
                        // _enemyBPart keeps the value IsEnemyBPayload set, and only an enemy whose
                        // type SendInfoToEnemy reads as BeatB uses it.
                        _enemyTypeToSpawn = _objectReference.EnemyType2;
                        SetEnemy(enemyTime, enemyId, false, txtEnemy);
                        _enemyTypeToSpawn = _objectReference.EnemyType1;
                        SetEnemy(enemyTime, enemyId, true, txtEnemy);
                        break;
                    // B Hold Body Final
                    case "bodyAF":
                        _enemyTypeToSpawn = _objectReference.EnemyType2;
                        SetEnemy(enemyTime, enemyId, false, txtEnemy);
                        _enemyTypeToSpawn = _objectReference.EnemyType1;
                        SetEnemy(enemyTime, enemyId, true, txtEnemy);
                        break;
                    // B Hold Start
                    case "headA":
                        _enemyTypeToSpawn = _objectReference.EnemyType1;
                        SetEnemy(enemyTime, enemyId, false, txtEnemy);
                        _enemyTypeToSpawn = _objectReference.EnemyType2;
                        SetEnemy(enemyTime, enemyId, true, txtEnemy);
                        break;
                    // B Hold Body
                    case "bodyA":
                        _enemyTypeToSpawn = _objectReference.EnemyType1;
                        SetEnemy(enemyTime, enemyId, false, txtEnemy);
                        _enemyTypeToSpawn = _objectReference.EnemyType2;
                        SetEnemy(enemyTime, enemyId, true, txtEnemy);
                        break;
                    // B Hold OubleTail
                    case "tailDouble":
                        _enemyTypeToSpawn = _objectReference.EnemyType2;
                        // "tailDouble" is not in IsEnemyBPayload's list, so that call left
                        // _enemyBPart empty. Setting "tail" here makes this enemy close the open B
                        // chain.
                        _enemyBPart = "tail";
                        SetEnemy(enemyTime, enemyId, false, txtEnemy);
                        break;
                    //B Hold Tail Behind
                    case "tailBehind":
                        _enemyTypeToSpawn = _objectReference.EnemyType2;
                        SetEnemy(enemyTime, enemyId, false, txtEnemy);
                        break;
                }
                return;
            }

            // Without text, the type comes from the sign of the int payload, set in
            // EnemySpawnOnTutorial.
            SetEnemy(enemyTime, enemyId, false, "100");
        }
        
        private GameObject GetBeatFromPool(UnityEngine.Object enemyTypeToSpawn, Vector3 enemyPosInRadar)
        {
            // Takes the first pooled beat, fully resets it, moves it into BeatsInRadar, and styles
            // it for the chosen prefab at the given position.
            if (BeatsPool.Count == 0) return null;
            
            var firstBeatInPool = BeatsPool[0];
            var pooledBeatGo = firstBeatInPool.gameObject;
            firstBeatInPool.FullReset(_poolPosition, BeatsPoolContainer, BeatTypesSpriteCollections[0]);

            //Assign Info to GameObject
            AssignPoolBeatToRadar(firstBeatInPool);
            SetupBeatByType(firstBeatInPool, enemyTypeToSpawn, enemyPosInRadar);

            return pooledBeatGo;
        }

        private void SetupBeatByType(EnemyBehavior pooledBeat, UnityEngine.Object enemyTypeToSpawn, Vector3 enemyPosInRadar)
        {
            var pooledBeatSprite = pooledBeat.EnemySprite;
            //move to position
            pooledBeat.transform.position = enemyPosInRadar;

            // The prefab name picks the sprite set by the first digit test that matches, in the
            // order 1, 2, 3. Any other name falls through to type 4, so a name holding both "1"
            // and "2" counts as type 1.
            if (enemyTypeToSpawn.name.Contains("1"))
            {
                pooledBeat.name = "EnemyType1_";
                pooledBeatSprite.SetSprite(BeatTypesSpriteCollections[0], "BeatA");
                pooledBeat.CompassMarkScaling.Sprite.SetSprite(BeatTypesSpriteCollections[0], "BeatA_Wave");
            }
            else if (enemyTypeToSpawn.name.Contains("2"))
            {
                pooledBeat.name = "EnemyType2_";
                pooledBeatSprite.SetSprite(BeatTypesSpriteCollections[1], "BeatB");
                pooledBeat.CompassMarkScaling.Sprite.SetSprite(BeatTypesSpriteCollections[1], "BeatB_Wave");
                
            }
            else if (enemyTypeToSpawn.name.Contains("3"))
            {
                pooledBeat.name = "EnemyType3_";
                pooledBeatSprite.SetSprite(BeatTypesSpriteCollections[2], "BeatR");
                pooledBeat.CompassMarkScaling.Sprite.SetSprite(BeatTypesSpriteCollections[2], "BeatR_Wave");
            }
            else
            {
                pooledBeat.name = "EnemyType4_";
                pooledBeatSprite.SetSprite(BeatTypesSpriteCollections[3], "BeatD");
                pooledBeat.CompassMarkScaling.Sprite.SetSprite(BeatTypesSpriteCollections[3], "BeatD_Wave");
            }

            // Only one beat gets the first-enemy marks until ResetFirstPickFlag runs on song end,
            // because the call below clears the flag straight away.
            if (_firstTimePicking)
            {
                pooledBeat.AmIFirstEnemy = true;
                pooledBeat.DetectTooClose = true;
                DisableFirstPickFlag();
            }

            // Runs once the beat's position is set. SendInfoToEnemy may run it again for tutorial
            // enemies.
            pooledBeat.CalculateInitialDistance();
        }

        private void AssignPoolBeatToRadar(EnemyBehavior beat)
        {
            // Moves the beat from BeatsPool to BeatsInRadar, makes both sprites opaque white,
            // reparents the beat under this object, and enables its collider.
            BeatsInRadar.Add(beat);
            BeatsPool.Remove(beat);
            BeatsPool.TrimExcess();
            //SpriteAppear
            beat.SpriteAnimator.Sprite.color = Colors.White;
            beat.EnemySprite.color = Colors.White;
            //change parent
            beat.transform.SetParent(this.transform);
            //collider radius
            beat.BeatCollider.enabled = true;
            beat.BeatCollider.radius = .2f;
            //Player Hit Detection
            var beatBounds = beat.BeatCollider.bounds;
            // The collider's world bounds are cached as the hit centre and extents after the
            // radius has been set to 0.2.
            beat.ColliderCenter = beatBounds.center;
            beat.ColliderRadius = beatBounds.extents;
            beat.InPool = false;
        }

        public void AssignAllBeatsToPool()
        {
            // Marks every beat on the radar with a Score of 99 and BringToPool, then calls
            // Destroyed on it; null slots are skipped. The two variants below differ in the Score
            // marker and, for the centre one, in which beats are included.
            if (BeatsInRadar.Count > 0)
            {
                for (var i = 0; i <= BeatsInRadar.Count - 1; i++)
                {
                    if (BeatsInRadar[i] == null) continue;
                    BeatsInRadar[i].ShowEntirely();
                    BeatsInRadar[i].Score = 99;
                    BeatsInRadar[i].BringToPool = true;
                    BeatsInRadar[i].Destroyed();
                }
            }
        }

        public void AssignAllBeatsToPoolNoAnimation()
        {
            if (BeatsInRadar.Count > 0)
            {
                for (var i = 0; i <= BeatsInRadar.Count - 1; i++)
                {
                    if (BeatsInRadar[i] == null) continue;
                    BeatsInRadar[i].ShowEntirely();
                    // Same as AssignAllBeatsToPool, but with a Score of 666 as its marker.
                    BeatsInRadar[i].Score = 666;
                    BeatsInRadar[i].BringToPool = true;
                    BeatsInRadar[i].Destroyed();
                }
            }
        }

        public void AssignAllBeatsToPoolOnReachCenter()
        {
            if (BeatsInRadar.Count > 0)
            {
                for (var i = 0; i <= BeatsInRadar.Count - 1; i++)
                {
                    if (BeatsInRadar[i] == null) continue;
                    // Only beats in sector 2 or lower are sent back; the rest stay on the radar.
                    // After the loop the player is no longer flagged as being hit.
                    if (BeatsInRadar[i].Sector > 2) continue;
                    BeatsInRadar[i].SetDefaultBeat();
                    BeatsInRadar[i].Score = 999;
                    BeatsInRadar[i].BringToPool = true;
                    BeatsInRadar[i].Destroyed();
                }
            }

            _playerManager.BeingHit = false;
        }

        public void AssignBeatBackToPool(EnemyBehavior beat)
        {
            // A beat already in the pool is ignored, so returning it twice does not add it to
            // BeatsPool twice.
            if (beat.InPool) return;
            BeatsPool.Add(beat);
            BeatsInRadar.Remove(beat);
            BeatsInRadar.TrimExcess();
            // The too-close check runs before FullReset clears the beat.
            beat.CheckTooCloseAchievement();
            beat.FullReset(_poolPosition, BeatsPoolContainer, BeatTypesSpriteCollections[0]);
            EnemiesHelper.CleanPoolList(BeatsPool);
        }

        public void ResetLayeringCounter()
        {
            // The next SetEnemy call gives sorting order -1.
            _lastLayerOrder = 0;
        }

        /// <summary>
        /// Quarters of the circle distributed by the position x and y
        /// </summary>
        private static string GetQuarterIn(Vector3 position)
        {
            // Only the Q1 test lets x dip slightly below zero (down to -0.01), so (-0.005, 0.3) is
            // Q1 while (-0.005, -0.3) is Q3. Points with x ≥ 0 and y < 0 are Q2. Whatever is left,
            // x < -0.01 with y ≥ 0, is Q4.
            if (position.x >= -0.01f && position.y >= 0f)
                return "1"; //Q1
            else if (position.x >= 0 && position.y < 0)
                return "2"; //Q2
            else if (position.x < 0 && position.y < 0)
                return "3"; //Q3
            else
                return "4"; //Q4
        }

        /// <summary>
        /// Judge the probabilities of the enemy
        /// if returns true, the enemy will spawn
        /// </summary>
        private bool EnemySpawn(KoreographyEvent enemy, float time, int enemyId)
        {
            //Using in tutorial
            if (_onTutorial)
            {
                // Decides whether one event spawns and leaves the prefab in _enemyTypeToSpawn. A
                // time that already spawned only spawns again for a B or D text payload, after the
                // enemies at that time are destroyed. Otherwise text must be a B or D payload, an
                // event without an int payload uses its track's chance, and an int payload's sign
                // picks the type while its size picks the rule.
                return EnemySpawnOnTutorial(enemy, time, enemyId);
            }
            
            //if enemy already in Y time, destroy all enemies on y position, spawn new one directly
            if (TimeIsInSpawnedBeats(time)) 
            {
                if (enemy.HasTextPayload())
                {
                    EnemiesHelper.DestroyEnemyWithTime(this, transform, time);
                    // B is tested first; when it matches, the D test is not run.
                    if (IsEnemyBPayload(enemy, time)) return true;
                    if (IsEnemyDPayload(enemy, time)) return true;
                }

                return false;
            }
            
            if (enemy.HasTextPayload())
            {
                //If X event occur apply probability to all, else, no probability on this event triggered
                return IsEnemyBPayload(enemy, time) || IsEnemyDPayload(enemy, time);
            }
            //If doesnt have text, string payload
            if (!enemy.HasIntPayload())
            {
                // Events with neither a text nor an int payload count as type 1.
                _enemyTypeToSpawn = _objectReference.EnemyType1;
                var spawnedWithoutPayload = NoPayloadProbability(enemyId);
                AddBeatToSpawn(spawnedWithoutPayload, time);
                return spawnedWithoutPayload;
            }
            //if has int, since we are counting if is 1 or 2 before
            var value = enemy.GetIntValue();
            // Zero or above gives type 1 and below zero gives type 2; e.g. -150 becomes a type-2
            // enemy judged with 150.
            _enemyTypeToSpawn = GetEnemyType(value);
            return PayloadProbability(value, time);
        }
        
        private bool EnemySpawnOnTutorial(KoreographyEvent enemy, float time, int enemyId)
        {
            // In the tutorial every event spawns. Text payloads run both the B and D checks, so a
            // "D" payload ends with type 4 and a B part ends with type 2, and the time is always
            // recorded as spawned. Int payloads only set the type from their sign and do not
            // record their time.
            if (enemy.HasTextPayload())
            {
                IsEnemyBPayload(enemy, time);
                IsEnemyDPayload(enemy, time);
                AddBeatToSpawn(true, time);
                return true;
            }

            var value = enemy.GetIntValue();
            _enemyTypeToSpawn = GetEnemyType(value);
            return true;
        }

        private bool IsEnemyBPayload(KoreographyEvent enemy, float time)
        {
            // Cleared on every call, so a payload that is not a B part leaves no stale part
            // behind.
            _enemyBPart = "";
            var value = enemy.GetTextValue();
            if (value != "head" && value != "body" && value != "tail" && value != "headDouble" && value != "headA" &&
                value != "bodyA" && value != "headAF" && value != "bodyAF" && value != "tailBehind") return false;
            // Accepted parts always spawn, with no chance roll.
            _enemyTypeToSpawn = _objectReference.EnemyType2;
            _enemyBPart = value;
            AddBeatToSpawn(true, time);
            return true;
        }

        private bool IsEnemyDPayload(KoreographyEvent enemy, float time)
        {
            var value = enemy.GetTextValue();
            if (value.Substring(0, 1) != "D") return false;

            // The text after the first "D" is the chance value. E.g. "D100" gives 100, which
            // always passes the 0..100 band, while "D250" needs a spawned previous event.
            var valueNominal = value.Split("D"[0])[1];
            _enemyTypeToSpawn = _objectReference.EnemyType4;
            var spawned = PayloadProbability(int.Parse(valueNominal), time);
            // PayloadProbability has already recorded the spawned time, so this add finds a
            // duplicate and changes nothing. A parked value above 300 returns false here.
            AddBeatToSpawn(spawned, time);
            return spawned;
        }

        private bool NoPayloadProbability(int enemyId)
        {
            // Random.Range with ints excludes its upper bound, so the draw is 0..99 and passes
            // when it is at most the track's value. A value of 30 passes for 31 of 100 draws, and
            // 100 or more always passes.
            var track = GetTrackBeatIsFrom(enemyId);
            var maxProbability = TrackProbability.GetTrackProbability(track);
            return Random.Range(0, 100) <= maxProbability;
        }

        private int GetTrackBeatIsFrom(int enemyId)
        {
            // An ID with no track entry gives track 0, the default Key.
            return _beatTracks.FirstOrDefault(x => x.Value.Equals(enemyId)).Key;
        }
        
        private bool TimeIsInSpawnedBeats(float enemyTime)
        {
            return _beatTimesSpawned.Contains(enemyTime);
        }
        
        private GameObject GetEnemyType(int value)
        {
            return value >= 0 ? _objectReference.EnemyType1 : _objectReference.EnemyType2;
        }

        private bool PayloadProbability(int value, float time)
        {
            var spawned = false;
            
            //Apply position clean
            value = Math.Abs(value);
            
            // The magnitude picks the rule. 0..100 is a plain chance; 101..200 needs a beat
            // spawned exactly one beat length earlier; 201..300 needs the nearest earlier real
            // event spawned; anything higher is parked. Within a band the draw runs from the
            // band's lower end to one below its upper end; e.g. 150 passes for draws 101..150, 50
            // of 99.
            if (value <= 100)
            {
                spawned = CalculateProbability(0, 100, value);
                AddBeatToSpawn(spawned, time);
                return spawned;
            }

            if (value <= 200)
            {
                if (!EnemyExistsInLastTime(time)) return false;
                spawned = CalculateProbability(101, 200, value);
                AddBeatToSpawn(spawned, time);
                return spawned;
            }
            
            if (value <= 300)
            {
                if (!EnemyExistsInLastEvent(time)) return false;
                spawned = CalculateProbability(201, 300, value);
                AddBeatToSpawn(spawned, time);
                return spawned;
            }

            // Above 300 the decision is deferred to BringLeftoverEnemies. Of several events at one
            // time, the first is kept.
            _beatTimesWaitingSpawn.TryAdd(time, value);
            // The prefab is stored with its time because later events overwrite _enemyTypeToSpawn
            // before BringLeftoverEnemies runs.
            _beatTypesWaitingSpawn.TryAdd(time, _enemyTypeToSpawn);
            return false;
        }
        
        private void AddBeatToSpawn(bool spawned, float time)
        {
            // Keeps _beatTimesSpawned free of duplicates and of times that lost their roll.
            if (!spawned) return;
            if (TimeIsInSpawnedBeats(time)) return;
            _beatTimesSpawned.Add(time);
        }

        private bool EnemyExistsInLastTime(float currentEnemyTime)
        {
            // Subtracts one beat length and rounds to three decimals; e.g. 2.000 with 0.5 s beats
            // looks for 1.5. The match is exact, so the earlier time must have been recorded with
            // that same rounded value.
            var lastEventTime = currentEnemyTime - (float)_clipController.BeatLengthInSeconds;
            lastEventTime = (float)Math.Round(lastEventTime, 3);
            return _beatTimesSpawned.Contains(lastEventTime);
        }
        
        private bool EnemyExistsInLastEvent(float currentEnemyTime)
        {
            _lastEventTime = -1f;
            // Walks back from this time's position to the nearest time where some track has an
            // event, and stops there whether or not that time spawned. False times in between are
            // skipped. The result is kept in _lastEventTime.
            var currentIndex = _allDataBeats.GetIndexOfKey(currentEnemyTime);
            for (var i = currentIndex - 1; i >= 0; i--)
            {
                if (_allDataBeats.ElementAt(i).Value)
                {
                    //is it in spawned valid times?
                    if (TimeIsInSpawnedBeats(_allDataBeats.ElementAt(i).Key))
                    {
                        _lastEventTime = _allDataBeats.ElementAt(i).Key;
                    }
                    break;
                }
            }

            return _lastEventTime > -1;
        }
        
        private bool EnemyExistsInFutureEvent(float currentEnemyTime)
        {
            _lastEventTime = -1f;
            // Mirror of EnemyExistsInLastEvent, walking forward to the nearest later real event.
            var currentIndex = _allDataBeats.GetIndexOfKey(currentEnemyTime);
            for (var i = currentIndex + 1; i < _allDataBeats.Count; i++)
            {
                if (_allDataBeats.ElementAt(i).Value)
                {
                    //is it in spawned valid times?
                    if (TimeIsInSpawnedBeats(_allDataBeats.ElementAt(i).Key))
                    {
                        _lastEventTime = _allDataBeats.ElementAt(i).Key;
                    }
                    break;
                }
            }

            return _lastEventTime > -1;
        }

        private Dictionary<float, bool> SetAllBeats()
        {
            var allTracksPlay = new Dictionary<float, bool>();
            // Merges each track's AllPossibleBeats. A new time is added with its track's value,
            // and a time already present can only change from false to true, so the result is true
            // wherever any track has an event.
            _lastEventTime = -1f;
            for (var j = 0; j < RhythmEnemyController.AllTracks.Count; j++)
            {
                var currentTrack = RhythmEnemyController.AllTracks[j].AllPossibleBeats;
                for (var i = 0; i < currentTrack.Count; i++)
                {
                    if (allTracksPlay.ContainsKey(currentTrack.ElementAt(i).Key))
                    {
                        //Add Only times that have events in other tracks
                        if (currentTrack.ElementAt(i).Value)
                        {
                            allTracksPlay[currentTrack.ElementAt(i).Key] = currentTrack.ElementAt(i).Value;
                        }
                    }
                    else
                    {
                        allTracksPlay.Add(currentTrack.ElementAt(i).Key, currentTrack.ElementAt(i).Value);
                    }
                }
            }

            return allTracksPlay;
        }

        private void AddValueToBeats(int count, IDictionary<float, bool> allBeats)
        {
            // Same merge as SetAllBeats, for the single track at the given index, into the given
            // dictionary.
            var trackToCompare = RhythmEnemyController.AllTracks[count].AllPossibleBeats;
            for (var i = 0; i < trackToCompare.Count; i++)
            {
                if (allBeats.ContainsKey(trackToCompare.ElementAt(i).Key))
                {
                    if (trackToCompare.ElementAt(i).Value)
                    {
                        allBeats[trackToCompare.ElementAt(i).Key] = trackToCompare.ElementAt(i).Value;
                    }
                }
                else
                {
                    allBeats.Add(trackToCompare.ElementAt(i).Key, trackToCompare.ElementAt(i).Value);
                }
            }
        }

        private static bool CalculateProbability(int minNum, int maxNum, int enemyProb)
        {
            // The int overload of Random.Range excludes maxNum, so the draw covers
            // minNum..maxNum-1. An enemyProb of maxNum-1 or more always passes.
            return (Random.Range(minNum, maxNum) <= enemyProb);
        }
        
        private void SendInfoToEnemy(GameObject enemy, decimal angle, Vector3 enemyPosInRadar,
            string quarter, int track, float enemyTime, int posInCircle, bool specialEnemy, string tutorialType)
        {
            // Copies the placement data onto the beat, then lets SetEnemyType set its type string,
            // which picks the sprite and the type-specific setup below.
            var enemyBehavior = enemy.GetComponent<EnemyBehavior>();
            // GetQuarterIn only returns "1" to "4", so the parse gives 1..4.
            int.TryParse(quarter, out var quarterNumber);
            enemyBehavior.AngleInRadar = angle;
            enemyBehavior.PositionInRadar = enemyPosInRadar;
            enemyBehavior.Quarter = quarterNumber;
            enemyBehavior.PosInCircle = posInCircle;
            // The second enemy of a tutorial pair is sector 2; every other enemy is sector 3.
            enemyBehavior.Sector = specialEnemy ? 2 : 3;
            enemyBehavior.EnemyFromTutorial = specialEnemy;
            enemyBehavior.Track = track;
            enemyBehavior.EnemyTime = enemyTime;
            enemyBehavior.Score = 0;
            enemyBehavior.EnemyTutorialControl = tutorialType;
            enemyBehavior.SetUndetectableOrNot();
            
            enemyBehavior.SetEnemyType();

            if(enemyBehavior.EnemyType.Contains("BeatA"))
            {
                enemyBehavior.SpriteAnimator.Sprite.SetSprite(BeatTypesSpriteCollections[0], "BeatA");
            }

            if (enemyBehavior.EnemyType.Contains("BeatB"))
            {
                enemyBehavior.EnemyBTag = _enemyBPart;
                enemyBehavior.SpriteAnimator.Sprite.SetSprite(BeatTypesSpriteCollections[1], enemyBehavior.EnemyBTag == "tail" ? "BeatBTail" : "BeatB");
                SendInfoEnemyB(enemyBehavior, specialEnemy);
            }
            
            if (enemyBehavior.EnemyType.Contains("BeatD"))
            {
                enemyBehavior.SpriteAnimator.Sprite.SetSprite(BeatTypesSpriteCollections[3], "BeatD");
                // D enemies start with two lives.
                enemyBehavior.EnemyDLife = 2;
            }

            // A "body" tag or a "bodyA"/"bodyAF" part skips the count, so a head-body-body-tail
            // chain adds 2 to TotalEnemiesSpawned. The variant tags are then folded into "body"
            // and "tail" for later checks.
            if (enemyBehavior.EnemyBTag != "body" &&_enemyBPart != "bodyA" && _enemyBPart != "bodyAF") TotalEnemiesSpawned++;
            if(enemyBehavior.EnemyBTag == "bodyA" || enemyBehavior.EnemyBTag == "bodyAF") enemyBehavior.EnemyBTag = "body";
            if(enemyBehavior.EnemyBTag == "tailBehind") enemyBehavior.EnemyBTag = "tail";
            // The second enemy of a tutorial pair outside a B chain gets its distance computed
            // again now that Sector and the other fields are set.
            if (specialEnemy && enemyBehavior.EnemyBTag == "") enemyBehavior.CalculateInitialDistance();
        }

        private void SendInfoEnemyB(EnemyBehavior enemyBehavior, bool specialEnemy)
        {
            //Add positions to grab transform array values
            if (_enemyBPart == "head" || _enemyBPart == "headA" || _enemyBPart == "headAF")
            {
                // A head part opens a new chain: the stored positions are dropped and the head
                // gets its own container.
                _headPositions.Clear();
                enemyBehavior.SetActiveMissCollider();
                HandleHeadPart(enemyBehavior);
            }

            //Doesnt matter what the event was, if we dont have a head, the events will never work, so just return.
            if (_headEnemyB == null) return;
            // Every part that reaches here, head included, adds its position, so the spline runs
            // from head to tail.
            _headPositions.Add(enemyBehavior.PositionInRadar);

            switch (_enemyBPart)
            {
                case "body":
                case "bodyA":
                case "bodyAF":
                    // Body parts get a collider 0.05 larger than the 0.2 set in
                    // AssignPoolBeatToRadar, and no visible sprite.
                    enemyBehavior.BeatCollider.radius += 0.05f;
                    enemyBehavior.EnemySprite.enabled = false;
                    break;
            }

            //Remove mesh entirely
            if (_enemyBPart == "body" || _enemyBPart == "bodyA" || _enemyBPart == "bodyAF" ||
                _enemyBPart == "tail" || _enemyBPart == "tailBehind")
            {
                // Body and tail parts lose their mesh and go under the head's container, so the
                // whole chain sits under one object.
                enemyBehavior.Mesh.enabled = false;
                enemyBehavior.transform.SetParent(_containerEnemyBTransform);
            }

            //Empty GO, and add the transforms through the spline
            if (_enemyBPart == "tail" || _enemyBPart == "tailBehind")
            {
                // The tail closes the chain. The spline is drawn through every stored position,
                // the head's tag becomes "head", and _headEnemyB is cleared so later parts need a
                // new head.
                _headEnemyB.DrawSplineEnemyB(_headPositions);
                _headPositions.Clear();
                if (_headEnemyB.EnemyBTag == "headA")
                {
                    if (_headEnemyB.EnemyBTag == "headA")
                    {
                        // For a "headA" chain the sectors are swapped (tail 2, head 3), and the
                        // tail is treated as a tutorial enemy with its distance recomputed.
                        enemyBehavior.Sector = 2;
                        _headEnemyB.Sector = 3;
                    }

                    _headEnemyB.EnemyBTag = "head";
                    enemyBehavior.SetSiblings();
                    enemyBehavior.EnemyFromTutorial = true;
                    enemyBehavior.CalculateInitialDistance();
                }
                else
                {
                    _headEnemyB.EnemyBTag = "head";
                    enemyBehavior.SetSiblings();
                }

                _headEnemyB = null;
            }
        }

        private void HandleHeadPart(EnemyBehavior enemyBehavior)
        {
            //Node: To manage the parenting for the B, I will create a "go" for it and destroy "go" instead of children all time.
            var containerEnemyB = Instantiate(EnemyBContainer, Vector3.zero, Quaternion.identity,
                _objectReference.EnemiesHolder.transform);

            // Each head gets a fresh container under EnemiesHolder. The head and the later body
            // and tail parts are parented to it.
            containerEnemyB.AddComponent<EnemyContainerBehavior>();
            _containerEnemyBTransform = containerEnemyB.transform;

            enemyBehavior.transform.SetParent(_containerEnemyBTransform);
            _headEnemyB = enemyBehavior;
        }

        public void RepositionEnemies(IList<EnemyBehavior> enemiesToReposition)
        {
            if (enemiesToReposition.Count == 0) return;

            // Each enemy is moved to the beat time CalculateClosestBeatTime finds for it.
            for (var count = 0; count < enemiesToReposition.Count; count++)
            {
                var enemyToMove = enemiesToReposition[count];
                var closestTime = CalculateClosestBeatTime(enemyToMove.EnemyTime, enemyToMove.InternalSector);
                // An enemy with no beat in range stays where it is.
                if (closestTime <= -1) continue;
                enemyToMove.MoveToClosestBeat(closestTime, SectionsPerCycle);
            }
        }

        private float CalculateClosestBeatTime(float currentEnemyTime, int sector)
        {
            // Shifts the enemy's time by one radar spin per sector, then returns the first beat in
            // list order within _differenceToRepositionTime, not necessarily the nearest. E.g.
            // time 3.0, sector 1 and spin 2.0 give 5.0; with a 0.25 s tolerance and beats 4.9 then
            // 5.1, it returns 4.9. A result of -1 means no beat was in range.
            var closestTime = -1f;
            currentEnemyTime += (float)RhythmEnemyController.GetRadarSpin() * sector;
            for (var i = 0; i < RhythmEnemyController.BeatsPerCycle.Count; i++)
            {
                var result = Math.Abs(RhythmEnemyController.BeatsPerCycle.ElementAt(i).Value - currentEnemyTime);
                if (!(result <= _differenceToRepositionTime))
                {
                    continue;
                }
                closestTime = RhythmEnemyController.BeatsPerCycle.ElementAt(i).Value;
                break;
            }
            
            return closestTime;
        }

    }
}
