/*
 * Tracks which beat enemies and miss objects are inside this object's 2D trigger and resolves
 * player attacks against them. Beats (layer 9) go into CollidingBeats, sorted nearest-first to the
 * radar unless autoplay is on, and miss objects (layer 18) go into CollidingMiss. Attack events
 * and the public AttackLaunchedTo calls read these lists, then report a hit through
 * PlayerManager.KillScore or a miss through AttackFailed. BeatB groups are made of head, body and
 * tail children, and hitting a tail returns the group's children to the pool. The component also
 * moves two sparkle effects onto three aim points computed in Start, and subscribes to its
 * EventDispatcher events in Awake and removes them in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Code.Scripts.Enemies;
using core;
using core.configs;
using core.utilities;
using DG.Tweening;
using Enemies;
using Game;
using Player;
using UnityEngine;
using Finder = core.utilities.Finder;
using Random = UnityEngine.Random;

namespace Radar
{
    public class MetronomeDetector : MonoBehaviourBase
    {
        /* MAIN LIST WITH COLLIDING ENEMIES ON THE RADAR */
        public List<EnemyBehavior> CollidingBeats = new List<EnemyBehavior>();
        public List<MissBehavior> CollidingMiss = new List<MissBehavior>();
        
        private readonly Vector3 _metronomeLineBaseScale = new Vector3(0.5f, 1f, 1f);
        /// <summary>
        /// Sector of the head last given to ShowSparkles; it is set back to -1 only when the stop
        /// coroutine finishes, and StopAllSparklesIfExploded reads it.
        /// </summary>
        private int _sparklesSector = -1;
        private int _sparklesDualSector = -1;
        private float _beatCTimeSpace = 1f;

        /* GAME OBJECTS AND BEHAVIOURS */
        private PlayerManager _playerManager;
        private GameManager _gameManager;
        private RadarBase _radarBase;
        private EnemyGeneration _enemyGeneration;
        private ScoreManager _scoreManager;
        
        private InputManager _inputManager;

        /* AIM POINTS TO AIM THE ATTACKS ARCS */
        public Vector3 CollidingPoint;

        /* GAME OBJECTS AND COMPONENTS */
        public Collider2D MetronomeCollider;
        public GameObject ColliderDebugArea;
        public GameObject AimPtSector4, AimPtSector3, AimPtSector2, Sparkles, SparklesDual;
        public tk2dSprite SparkleSprite, SparkleDualSprite;
        public tk2dSpriteAnimator SparkleAnimator, SparkleDualAnimator;

        /// <summary>
        /// Heads the two sparkle effects belong to; StopSparkles compares against these, so only
        /// the effect tied to a given head is stopped.
        /// </summary>
        private EnemyBehavior _sparklesHead, _sparklesHeadDual;
        
        /* UTILS VARIABLES */
        public bool ShootFailed, AutoPlay;
        /// <summary>
        /// _killingBeatB is true while AttackToTail fires its event and pools a group, so a nested
        /// call returns at once; _hitDouble blocks a second double attack until the current one
        /// resolves; _holdingDouble is set by the double-hold event and cleared by release.
        /// </summary>
        private bool _killingBeatB, _killedBeat, _hitDouble, _holdingDouble;

        /// <summary>
        /// Each handler added here is removed in OnDestroy, because the dispatcher's static events
        /// would otherwise keep calling a destroyed component.
        /// </summary>
        private void Awake()
        {
            EventDispatcher.AttackEnemyBasicEvent += CheckDetectedBeats;
            EventDispatcher.AttackEnemyCEvent += CheckDetectedBeats;

            EventDispatcher.AttackDoubleEnemiesEvent += SetDoubleHold;
            EventDispatcher.AttackDoubleHoldEvent += CallDoubleHold;
            EventDispatcher.EnemyDoubleReleaseEvent += SetDoubleRelease;

            EventDispatcher.ShowCollidersEvent += SwitchColliderArea;
            EventDispatcher.AutoplayEvent += AutoplayDebugAction;
            EventDispatcher.ResetSpinEvent += ClearCollidingBeats;

            EventDispatcher.GameOverEvent += StopAllSparkles;
            EventDispatcher.UnplayableEvent += StopAllSparkles;
            EventDispatcher.ShieldHitEvent += StopAllSparklesIfExploded;
        }

        private void OnDestroy()
        {
            EventDispatcher.AttackEnemyBasicEvent -= CheckDetectedBeats;
            EventDispatcher.AttackEnemyCEvent -= CheckDetectedBeats;

            EventDispatcher.AttackDoubleEnemiesEvent -= SetDoubleHold;
            EventDispatcher.AttackDoubleHoldEvent -= CallDoubleHold;
            EventDispatcher.EnemyDoubleReleaseEvent -= SetDoubleRelease;

            EventDispatcher.ShowCollidersEvent -= SwitchColliderArea;
            EventDispatcher.AutoplayEvent -= AutoplayDebugAction;
            EventDispatcher.ResetSpinEvent -= ClearCollidingBeats;

            EventDispatcher.GameOverEvent -= StopAllSparkles;
            EventDispatcher.UnplayableEvent -= StopAllSparkles;
            EventDispatcher.ShieldHitEvent -= StopAllSparklesIfExploded;
        }

        private void Start()
        {
            // RadarBase fills its center and radius in its own Awake, which Unity runs before any
            // Start for objects active at load, so the aim points below can use them.
            _radarBase = Finder.FindRadarBase();
            _enemyGeneration = Finder.FindEnemiesHolder();
            _playerManager = Finder.FindPlayerManager();
            _scoreManager = Finder.FindScoreManager();
            _gameManager = Finder.FindGameManager();

            _inputManager = Finder.FindInputManager();
            _inputManager.BasicAttackPressed = false;

            ShootFailed = false;

            // Order matters: each call reads the aim points already placed. With GetRadius() = 4,
            // sector 3 lands at 4, sector 2 at 4 - 4*0.245 = 3.02, and sector 1 at 3.02 - 4*0.255
            // = 2.0.
            AimPtSector4.transform.position = CalculateAimPoints(3);
            AimPtSector3.transform.position = CalculateAimPoints(2);
            AimPtSector2.transform.position = CalculateAimPoints(1);
        }

        private Vector3 CalculateAimPoints(int sector)
        {
            var radius = 0f;
            // Read at call time, so once the sector 3 point has been placed this equals the radar
            // radius from GetRadius.
            var sectorDistance = Vector3.Distance(_radarBase.GetCenter(), AimPtSector4.transform.position); //radar center to first sector distance

            switch (sector)
            {
                case 3: //radically smaller radius for the first sector (the one in the radar)
                    radius = _radarBase.GetRadius();
                    break;
                case 2:
                    radius = Vector3.Distance(_radarBase.GetCenter(), AimPtSector4.transform.position) - sectorDistance * .245f;
                    break;
                case 1:
                    radius = Vector3.Distance(_radarBase.GetCenter(), AimPtSector3.transform.position) - sectorDistance * .255f;
                    break;
            }

            // The point is placed at argument 0 of PlaceOnRadar with the radius chosen above; any
            // sector other than 1 to 3 keeps a radius of 0.
            return RadarUtils.PlaceOnRadar(_radarBase.GetCenter(), 0, radius);
        }

        public void ClearCollidingBeats()
        {
            CollidingBeats.Clear();
        }

        private void SetDoubleHold()
        {
            _holdingDouble = true;
        }

        private void CallDoubleHold()
        {
            EventDispatcher.OnArcBeingDestroyedDouble();
        }

        private void SetDoubleRelease()
        {
            _holdingDouble = false;
        }

        /// <summary>
        /// Handles the basic and C attack events. With nothing colliding, the attack fails, the
        /// sparkles fade and the first miss object sinks. With beats present, it only reports
        /// failures when body entries are in front; kills are scored through AttackLaunchedTo.
        /// </summary>
        private void CheckDetectedBeats(string enemyType)
        {
            if (_gameManager.OnPause) return;

            if (CollidingBeats.Count == 0)
            {
                _playerManager.AttackFailed();

                StopSparklesOnFail();

                // Miss logic
                if (CollidingMiss.Count != 0)
                {
                    CollidingMiss[0].SinkParent();
                }

                return;
            }

            if (CollidingBeats.Count == 2 &&
                CollidingBeats[0].EnemyBTag == "body" &&
                CollidingBeats[1].EnemyBTag == "body")
            {
                _playerManager.AttackFailed();
            }

            // Count is at least 1 here, so this covers a single colliding entry that is a body.
            if (CollidingBeats.Count < 2 && CollidingBeats.First().EnemyBTag == "body")
            {
                _playerManager.AttackFailed();
            }
        }

        /// <summary>
        /// Fades and stops both animators immediately, without the 0.75 s delay and without
        /// clearing the tracked heads or sectors.
        /// </summary>
        private void StopSparklesOnFail()
        {
            if (SparkleAnimator.IsPlaying("Sparkles"))
            {
                SparkleSprite.DOFade(0f, .2f);
                SparkleAnimator.Stop();
            }

            if (SparkleDualAnimator.IsPlaying("Sparkles"))
            {
                SparkleDualSprite.DOFade(0f, .2f);
                SparkleDualAnimator.Stop();
            }
        }

        /// <summary>
        /// listPosition indexes CollidingBeats and must be below Count. A DoubleBeat attack with
        /// two or more beats takes the double path; with fewer it falls through to the
        /// single-target checks below.
        /// </summary>
        public void AttackLaunchedTo(string enemyType, int listPosition)
        {
            if (_gameManager.OnPause) return;

            if (enemyType == "DoubleBeat")
            {
                if (CollidingBeats.Count >= 2)
                {
                    DoubleBeatAttack();
                    return;
                }
            }

            if (CollidingBeats.Count == 0)
            {
                _playerManager.AttackFailed();
                // MISS LOGIC
                if (CollidingMiss.Count != 0)
                {
                    CollidingMiss[0].SinkParent();
                }
                return;
            }
                

            var enemy = CollidingBeats[listPosition];
            
            // A body passes this check whatever its type, and DefaultAttack then retargets it. A
            // type mismatch on a non-body fails, except for the DoubleBeat, BeatB and AttackDualD
            // attack types, which return without a penalty.
            if (enemy.EnemyType != enemyType && enemy.EnemyBTag != "body")
            {
                if (enemyType == "DoubleBeat" || enemyType == "BeatB" || enemyType == "AttackDualD") return;

                _playerManager.AttackFailed();

                return;
            }
            
            DefaultAttack(enemyType, enemy);
        }

        /// <summary>
        /// The tail is pooled first when the attack is BeatB; the type check and scoring then run
        /// on the enemy that was passed in.
        /// </summary>
        public void AttackLaunchedToEnemyBTail(EnemyBehavior enemy, string enemyType)
        {
            AttackToTail(enemy, enemyType);
            
            if (enemy.EnemyType != enemyType && enemy.EnemyBTag != "body")
            {
                _playerManager.AttackFailed();
                return;
            }
            
            DefaultAttack(enemyType, enemy);
        }

        /// <summary>
        /// Targets the second entry, which after sorting is the farther of the two nearest beats. A
        /// head waits for the hold check; any other entry is scored and destroyed at once, and each
        /// such kill adds 0.5 to the tutorial counter, so two kills add 1.
        /// </summary>
        private void DoubleBeatAttack()
        {
            if (_hitDouble) return;
            
            _hitDouble = true;
            
            var enemy = CollidingBeats[1];
            
            if (enemy.EnemyBTag == "head")
            {
                StartCoroutine(CheckDoubleHold(enemy));
            }
            else
            {
                AttackToTail(enemy, enemy.EnemyType);
                CollidingPoint = GetCollidingAimPoint(enemy);
                _playerManager.KillScore(enemy.EnemyType, enemy);
                MetronomeHitEffect();
                enemy.Destroyed();
                _hitDouble = false;
                _scoreManager.DestroyedDualTutorialEnemies += .5f;
            }
        }

        /// <summary>
        /// Waits 0.2 s of scaled Time.time, so a zero time scale stalls it. If the hold is still
        /// active afterwards, the group is pooled and scored. _hitDouble is cleared in both
        /// branches so that the next double attack can run.
        /// </summary>
        private IEnumerator CheckDoubleHold(EnemyBehavior enemy)
        {
            var startTime = Time.time;
            while (Time.time < startTime + .2f)
            {
                yield return null;
            }

            if (_holdingDouble)
            {
                AttackToTail(enemy, enemy.EnemyType);
                CollidingPoint = GetCollidingAimPoint(enemy);
                _playerManager.KillScore(enemy.EnemyType, enemy);
            }
            else
            {
                _hitDouble = false;
                yield break;
            }

            _hitDouble = false;
        }

        /// <summary>
        /// Does nothing while the regular attack is held. When the target is a body, the first
        /// non-body entry in CollidingBeats is scored and destroyed instead. If there is none, the
        /// body itself is scored and is not destroyed here.
        /// </summary>
        private void DefaultAttack(string enemyType, EnemyBehavior enemy)
        {
            var throughBody = false;
            if (_playerManager.IsRegularAttackPressed()) return;

            if (enemy.EnemyBTag == "body")
            {
                for (var i = 0; i <= CollidingBeats.Count - 1; i++)
                {
                    if (CollidingBeats[i].EnemyBTag != "body")
                    {
                        enemy = CollidingBeats[i];
                        throughBody = true;
                        break;
                    }
                }
            }

            SetEnemyScore(enemyType, enemy);
            DestroyThroughBody(enemy, throughBody);
        }

        private void SetEnemyScore(string enemyType, EnemyBehavior enemy)
        {
            CollidingPoint = GetCollidingAimPoint(enemy);
            _playerManager.KillScore(enemyType, enemy);
            MetronomeHitEffect();
        }

        /// <summary>
        /// Only retargeted enemies are destroyed here. When the enemy is a tail, its parent object,
        /// and so the whole group, is destroyed as well.
        /// </summary>
        private static void DestroyThroughBody(EnemyBehavior enemy, bool throughBody)
        {
            if (!throughBody) return;

            enemy.CompassMarkScaling.Sprite.color = Colors.Transparent;
            enemy.Destroyed();

            if (enemy.EnemyBTag == "tail")
            {
                Destroy(enemy.transform.parent.gameObject);
            }
        }

        /// <summary>
        /// Acts only on BeatB attacks. A non-tail target is swapped for the first colliding tail,
        /// and if no tail is colliding nothing happens.
        /// </summary>
        private void AttackToTail(EnemyBehavior enemy, string enemyType)
        {
            if (_killingBeatB) return;

            if (enemyType != "BeatB") return;

            if (enemy.EnemyBTag != "tail")
            {
                var tailCollidingId = IndexOfCollidingTail();

                if (tailCollidingId == -1) return;

                enemy = CollidingBeats[tailCollidingId];
            }

            _killingBeatB = true;

            var beatBParent = enemy.transform.parent;

            EventDispatcher.OnEnemyBTailDestroyed();

            // The last two children of the parent are skipped, and head children are never pooled.
            // Backwards, as pooling takes the child out of the container.
            for (var j = beatBParent.transform.childCount - 3; j >= 0; j--)
            {
                var beatBChild = beatBParent.GetChild(j).GetComponent<EnemyBehavior>();

                if (beatBChild.EnemyBTag != "head")
                {
                    _enemyGeneration.AssignBeatBackToPool(beatBChild);
                }
            }

            _killingBeatB = false;
        }

        private int IndexOfCollidingTail()
        {
            var collidingId = -1;

            for (var i = 0; i <= CollidingBeats.Count - 1; i++)
            {
                if (CollidingBeats[i].EnemyBTag == "tail")
                {
                    collidingId = i;
                    break;
                }
            }

            return collidingId;
        }

        /// <summary>
        /// Sectors map one step down in the field names: 3 maps to AimPtSector4, 2 to AimPtSector3
        /// and 1 to AimPtSector2. Any other sector gives Vector3.zero.
        /// </summary>
        public Vector3 GetCollidingAimPoint(EnemyBehavior enemy)
        {
            switch (enemy.Sector)
            {
                case 3:
                    return AimPtSector4.transform.position;
                case 2:
                    return AimPtSector3.transform.position;
                case 1:
                    return AimPtSector2.transform.position;
                default:
                    return Vector3.zero;
            }
        }

        public Vector3 GetCollidingAimPointBySector(int sector)
        {
            switch (sector)
            {
                case 3:
                    return AimPtSector4.transform.position;
                case 2:
                    return AimPtSector3.transform.position;
                case 1:
                    return AimPtSector2.transform.position;
                default:
                    return Vector3.zero;
            }
        }

        public bool CheckCollidingBeat(EnemyBehavior beat)
        {
            return CollidingBeats.Contains(beat);
        }

        public int GetCollidingBeatPosition(EnemyBehavior beat)
        {
            return CollidingBeats.IndexOf(beat);
        }

        public int GetCollidingBeats()
        {
            return CollidingBeats.Count;
        }

        /// <summary>
        /// Reads EnemyTutorialControl rather than EnemyBTag, so it can disagree with the tag checks
        /// used elsewhere.
        /// </summary>
        public bool IsFirstBeatTail()
        {
            if (CollidingBeats.Count == 0) return false;
            
            return CollidingBeats.First().EnemyTutorialControl == "tail";
        }

        /// <summary>
        /// Score is set to 10 before Destroyed runs, on the first entry only.
        /// </summary>
        public void DestroyCollidingEnemy()
        {
            if (CollidingBeats.Count == 0) return;

            var collidingEnemy = CollidingBeats.First();

            collidingEnemy.Score = 10;
            collidingEnemy.Destroyed();
        }

        /// <summary>
        /// The first entry is the closest only while the list is sorted, which means autoplay is
        /// off.
        /// </summary>
        public bool CheckClosestBeat(EnemyBehavior beat)
        {
            return CollidingBeats.Count != 0 && CollidingBeats.First() == beat;
        }

        private void MetronomeHitEffect()
        {
            _killedBeat = true;
        }

        /// <summary>
        /// Counts heads in the list, so it is true when two or more BeatB groups are colliding.
        /// </summary>
        public bool MoreEnemiesBColliding()
        {
            var enemiesB = 0;

            for (var i = 0; i <= CollidingBeats.Count - 1; i++)
            {
                if (CollidingBeats[i].EnemyBTag == "head")
                {
                    enemiesB++;
                }
            }

            return enemiesB > 1;
        }

        /* https://docs.unity3d.com/ScriptReference/Collider2D.OnTriggerEnter2D.html
        * OnTriggerEnter2D is called when the Collider2D other enters the trigger. 
        */
        private void OnTriggerEnter2D(Collider2D other)
        {
            // Anything outside the beats layer goes to the miss handler, which ignores everything
            // except layer 18.
            if (other.gameObject.layer != 9) // BEATS LAYER
            {
                OnTriggerEnterMiss(other);
                return;
            }
            
            // Cleared on every beat-layer entry, even when the enemy below is not tracked.
            _killedBeat = false;

            var enemyBehavior = other.GetComponent<EnemyBehavior>();

            // Pooled enemies and bodies are never added by this trigger.
            if (enemyBehavior.InPool || enemyBehavior.EnemyBTag == "body") return;

            CollidingBeats.Add(enemyBehavior);

            // A tail entering or leaving stops the sparkles tied to its head sibling.
            if (enemyBehavior.EnemyBTag == "tail")
            {
                StopSparkles(enemyBehavior.HeadSibling.GetComponent<EnemyBehavior>());
            }

            // In autoplay the list keeps entry order instead of distance order.
            if (!AutoPlay)
            {
                ReorderBeatsByClosest();
            }

            EventDispatcher.OnBeatTouched();

            EventDispatcher.OnEnterBeatTutorial(enemyBehavior);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.layer != 9) // BEATS LAYER
            {
                OnTriggerExitMiss(other);
                return;
            }

            EnemyBehavior enemyBehavior = other.GetComponent<EnemyBehavior>();

            // Pooled enemies are not removed here; the public UpdateCollidingBeatsList can remove
            // them directly.
            if (enemyBehavior.InPool) return;

            if (enemyBehavior.EnemyBTag == "tail")
            {
                StopSparkles(enemyBehavior.HeadSibling.GetComponent<EnemyBehavior>());
            }

            UpdateCollidingBeatsList(enemyBehavior);

            EventDispatcher.OnBeatReleased();

            EventDispatcher.OnExitBeatTutorial(enemyBehavior);
        }

        private void OnTriggerEnterMiss(Component other)
        {
            if (other.gameObject.layer != 18) return; // Miss Layer
            
            var missBehaviour = other.GetComponent<MissBehavior>();
            
            CollidingMiss.Add(missBehaviour);
        }
        
        private void OnTriggerExitMiss(Component other)
        {
            if (other.gameObject.layer != 18) return; // Miss Layer
            
            var missBehaviour = other.GetComponent<MissBehavior>();
            
            CollidingMiss.Remove(missBehaviour);
        }

        /// <summary>
        /// Remove does nothing when the enemy is absent. TrimExcess shrinks the list's capacity,
        /// and the list is then re-sorted unless autoplay is on.
        /// </summary>
        public void UpdateCollidingBeatsList(EnemyBehavior enemy)
        {
            CollidingBeats.Remove(enemy);
            CollidingBeats.TrimExcess();

            if (!AutoPlay)
            {
                ReorderBeatsByClosest();
            }
        }

        public bool CheckIfBeatStillOnList(EnemyBehavior enemy)
        {
            return CollidingBeats.Contains(enemy);
        }

        private void ReorderBeatsByClosest()
        {
            // Sorts by squared distance to the radar transform, which gives the same order as true
            // distance without a square root. Destroyed entries get key 0 and sort first, and
            // equal keys keep their order. ToList builds a new list, so any reference to the old
            // one stops updating.
            CollidingBeats = CollidingBeats.OrderBy(b => b ? (b.transform.position - _radarBase.transform.position).sqrMagnitude : 0).ToList();
        }

        private void AutoplayDebugAction(bool auto)
        {
            AutoPlay = auto;
        }

        private void SwitchColliderArea()
        {
            ColliderDebugArea.SetActive(!ColliderDebugArea.activeSelf);
        }

        /// <summary>
        /// Records the head and sector and moves the effect to that sector's aim point; other
        /// sectors leave the position unchanged. If the effect is already playing, it is only
        /// moved; otherwise it fades in over 0.2 s and plays.
        /// </summary>
        public void ShowSparkles(EnemyBehavior head)
        {
            _sparklesHead = head;
            _sparklesSector = head.Sector;

            switch (head.Sector)
            {
                case 3:
                    Sparkles.transform.position = AimPtSector4.transform.position;
                    break;
                case 2:
                    Sparkles.transform.position = AimPtSector3.transform.position;
                    break;
                case 1:
                    Sparkles.transform.position = AimPtSector2.transform.position;
                    break;
            }
            
            if (SparkleAnimator.IsPlaying("Sparkles")) return;

            SparkleSprite.DOFade(1f, .2f);
            SparkleAnimator.Play("Sparkles");
        }

        public void ShowSparklesDual(EnemyBehavior head)
        {
            _sparklesHeadDual = head;
            _sparklesDualSector = head.Sector;

            switch (head.Sector)
            {
                case 3:
                    SparklesDual.transform.position = AimPtSector4.transform.position;
                    break;
                case 2:
                    SparklesDual.transform.position = AimPtSector3.transform.position;
                    break;
                case 1:
                    SparklesDual.transform.position = AimPtSector2.transform.position;
                    break;
            }

            if (SparkleDualAnimator.IsPlaying("Sparkles")) return;

            SparkleDualSprite.DOFade(1f, .2f);
            SparkleDualAnimator.Play("Sparkles");
        }

        public void StopSparkles(EnemyBehavior head)
        {
            // When the primary head matches but its animator is not playing, the method returns
            // here before the dual check runs.
            if (head == _sparklesHead)
            {
                SparkleSprite.DOFade(0f, .2f);

                if (!SparkleAnimator.IsPlaying("Sparkles")) return;

                _sparklesHead = null;
                StartCoroutine(StopSparkleAnimation());
            }

            if (head == _sparklesHeadDual && SparkleDualAnimator.IsPlaying("Sparkles"))
            {
                StopSparklesDual();
            }
        }

        public void StopSparklesDual()
        {
            SparkleDualSprite.DOFade(0f, .2f);

            if (!SparkleDualAnimator.IsPlaying("Sparkles")) return;

            _sparklesHeadDual = null;
            StartCoroutine(StopSparkleDualAnimation());
        }

        #region Special Stop Sparkles Conditions
        /// <summary>
        /// Runs on game over and when the game becomes unplayable: both sprites fade, and each
        /// playing animator stops after the delay.
        /// </summary>
        public void StopAllSparkles()
        {
            SparkleSprite.DOFade(0f, .2f);
            SparkleDualSprite.DOFade(0f, .2f);

            if (SparkleAnimator.IsPlaying("Sparkles"))
            {
                _sparklesHead = null;
                StartCoroutine(StopSparkleAnimation());
            }

            if (SparkleDualAnimator.IsPlaying("Sparkles"))
            {
                _sparklesHeadDual = null;
                StartCoroutine(StopSparkleDualAnimation());
            }
        }

        /// <summary>
        /// Runs on a shield hit and spares any effect whose recorded sector is 3. A sector of -1 is
        /// not 3, so an idle effect is still faded.
        /// </summary>
        private void StopAllSparklesIfExploded()
        {
            if (_sparklesSector != 3)
            {
                SparkleSprite.DOFade(0f, .2f);
                
                if (SparkleAnimator.IsPlaying("Sparkles"))
                {
                    _sparklesHead = null;
                    StartCoroutine(StopSparkleAnimation());
                }
            }

            if (_sparklesDualSector != 3)
            {
                SparkleDualSprite.DOFade(0f, .2f);

                if (SparkleDualAnimator.IsPlaying("Sparkles"))
                {
                    _sparklesHeadDual = null;
                    StartCoroutine(StopSparkleDualAnimation());
                }
            }
        }
        #endregion

        /// <summary>
        /// Waits 0.75 s so the 0.2 s fade has finished before the animator stops, then marks the
        /// sector as unused with -1.
        /// </summary>
        private IEnumerator StopSparkleAnimation()
        {
            var startTime = Time.time;
            while (Time.time < startTime + .75f)
            {
                yield return null;
            }

            _sparklesSector = -1;
            SparkleAnimator.Stop();
        }
        
        private IEnumerator StopSparkleDualAnimation()
        {
            var startTime = Time.time;
            while (Time.time < startTime + .75f)
            {
                yield return null;
            }

            _sparklesDualSector = -1;
            SparkleDualAnimator.Stop();
        }
    }
}
