/*
 * Drives one pooled radar enemy from the moment it is placed until it goes back to the pool. Init
 * caches the scene services and subscribes to the static dispatcher events. The enemy waits while
 * it sits in the metronome window, then steps toward the center one Sector at a time; once it
 * reaches Sector 1 it can hit the shields or end the game. Attack, release and arc events go to
 * every instance, and each one decides from its type, its B tag and its place in the detector's
 * colliding list whether it is the target. A break animation then plays, and when it completes the
 * enemy is pooled. Multi-part B enemies share a container whose children are read as head first,
 * tail second to last and arc last.
 */
using System.Collections;
using System.Collections.Generic;
using Code.Scripts.Enemies;
using core.configs;
using core.utilities;
using DG.Tweening;
using Game;
using Music;
using Player;
using Radar;
using TMPro;
using UnityEngine;

namespace Enemies
{
    public class EnemyBehavior : MonoBehaviour
    {
        public tk2dSpriteAnimator SpriteAnimator;
        public MeshRenderer Mesh;

        public CircleCollider2D BeatCollider;
        public tk2dSprite CompassMark;
        public CompassMarkScaling CompassMarkScaling;
        public ObjectReference ObjectReference;

        public tk2dSpriteCollectionData EnemyACollection;
        public tk2dSpriteCollectionData EnemyBCollection;
        public tk2dSpriteCollectionData EnemyDCollection;
        public tk2dSprite EnemySprite;

        public GameObject MissCollider;
        public MissBehavior MissBehavior;
        public GameObject ColliderArea;
        /// <summary>
        /// Angle, in degrees, at which this enemy sits on the radar. RadarUtils.PlaceOnRadar uses
        /// it, and it is cast to float and negated to build the resting rotation in ResetAnimation
        /// and GetArrowRotation.
        /// </summary>
        public decimal AngleInRadar;
        /// <summary>
        /// Read by Destroyed and DestroyedFirstPartEnemyD to pick the break animation: 1, 2, 3 or 5
        /// gives Good, 4, 6, 8 or 10 gives Perfect, 99 and 999 give Spree, and 666 fades the sprite
        /// out and plays Good. ResetEnemyData zeroes it, and zero falls to the default Good branch.
        /// </summary>
        public int Score;
        /// <summary>
        /// Counts the steps left before the center. It starts at 3 and drops by one on each
        /// MoveForward, MoveEntireEnemyB step or InstantMoveForward. At 1 the danger sprite shows
        /// and CheckKillPlayer may act, and SetLastAlpha only fades enemies still above 2.
        /// </summary>
        public int Sector = 3;
        /// <summary>
        /// Stays -1 until Init sets it to 0, and UpdateInternalSector raises it. MoveToClosestBeat
        /// passes it to the EnemiesHelper occupancy checks, so the position test is scoped by it.
        /// </summary>
        public int InternalSector = -1;
        public Vector3 PositionInRadar;
        public float DistanceFromCenter;
        public Vector3 ColliderCenter;
        public Vector3 ColliderRadius;
        /// <summary>
        /// Holds one of "BeatA", "BeatB", "BeatR" or "BeatD". It also serves as the prefix of
        /// animation clip names such as "BeatA_Idle", so any new value needs matching clips in the
        /// animator.
        /// </summary>
        public string EnemyType;
        public float EnemyTime;
        /// <summary>
        /// SetUndetectableOrNot reads this: quarters 2, 3 and 4 start hidden and cannot be killed
        /// until CheckRadar sees layer 19.
        /// </summary>
        public int Quarter;
        /// <summary>
        /// CountFrontEnemies compares this value, so only enemies on the same slot of the circle
        /// count as being in front.
        /// </summary>
        public int PosInCircle;
        public int Track;
        public bool InMetronome;
        /// <summary>
        /// Gates every attack handler and CheckKillPlayer's tail rule. OnExitBeat and SinkEnemy
        /// clear it, and MoveTransform sets it again for all parts except bodies after each step.
        /// </summary>
        public bool EnabledToKill;
        private bool _canMove = true;
        public bool InPool = true;

        /// <summary>
        /// Is "head", "body" or "tail" for parts of a B enemy and "" for everything else.
        /// SetSiblings also accepts "tailBehind" as a tail.
        /// </summary>
        public string EnemyBTag;
        public string EnemyRTag;
        public bool IsDead;
        public bool HeadIsHit;
        public bool ArcIsDestroyed;
        public bool TailLeftAlone;
        public bool SinkedMiss;
        public bool HasToBeUndetected;
        public bool AmIFirstEnemy;
        public bool DetectTooClose;
        public bool BringToPool;

        /// <summary>
        /// A value of -1 means no extra life. SpecialEnemyDAttackData sets it to 2, and each
        /// SimpleAttackEnemyD takes one off. When a break animation completes with the value at 1,
        /// TransformDtoA turns the enemy into a BeatA.
        /// </summary>
        public int EnemyDLife = -1;
        /// <summary>
        /// Set once a D or a B tail has turned into a BeatA. SetDefaultSprite, DisappearEnemy,
        /// AppearEnemy and Destroyed read these flags to keep using the original look's sprites and
        /// clips.
        /// </summary>
        public bool WasEnemyDBefore;
        public bool WasEnemyBBefore;

        /// <summary>
        /// ContainerParent, HeadSibling and TailSibling are filled in by SetSiblings for every B
        /// part. Handlers that find ContainerParent null fetch it lazily from the parent transform.
        /// </summary>
        public EnemyContainerBehavior ContainerParent;
        public GameObject HeadSibling;
        public GameObject TailSibling;
        public bool BodyDestroyed;

        public bool AutoPlayPerf;
        public bool AutoPlay;

        public bool EnemyFromTutorial;
        public string EnemyTutorialControl;

        private EnemyGeneration _beatsGenerator;
        private MetronomeDetector _beatsDetector;
        private ObjectReference _objectReference;
        private ArcGeneration _arcGeneration;
        private NextTheme _nextTheme;

        private float _initialDistanceFromCenter;
        private GameManager _gameManager;
        private PlayerManager _playerManager;
        private ScoreManager _scoreManager;
        private Collider2D _enemyCollider2D;
        private RadarBase _radarBase;
        private Color _beatColor;
        private Transform _myTransform;

        /// <summary>
        /// Delay in seconds that BeatAlertFlicker waits between the hit on the player and the
        /// shield or game-over outcome.
        /// </summary>
        private const float TimeForGameOver = 1.0f;
        /// <summary>
        /// Set by PlayerBaseDestroyed. While it is true, CheckKillPlayer does nothing;
        /// StopHitConditions and ResetFirstKillerFlag clear it.
        /// </summary>
        private bool _isFirstKiller;
        private bool _firstAppearance;
        private List<Vector3> _finalSplinePositions;
        private bool _stayInTrigger;
        private bool _bodyInTrigger;
        private bool _arcBeingDestroyed;
        private bool _repositioningHead;
        private bool _headReachedCenter;

        private bool _attackedDualD;
        private bool _attackedDualDBehind;

        /// <summary>
        /// Holds the fade tween from SetLastAlpha so that RevealEnemy and StartAnimationDanger can
        /// kill it before they apply their own alpha.
        /// </summary>
        private Tween _lastAlphaSequence;
        private bool _revealingEnemies;

        /// <summary>
        /// Filled in by CountFrontEnemies with the first matching enemy it finds. IsKillable reads
        /// it only when the count is exactly one.
        /// </summary>
        private EnemyBehavior _enemyInFrontFirst;

        /// <summary>
        /// StartAnimationDanger sets _showingDangerAnimation so the danger clip starts only once,
        /// and CheckRadar resets the sprite when the flag is on. SetDefaultBeat sets
        /// _settingDefaultSprite, which suppresses the danger animation from then on.
        /// </summary>
        private bool _showingDangerAnimation;
        private bool _settingDefaultSprite;
        /// <summary>
        /// Makes NextLapReset act in two passes: the first pass tears down the orphaned B enemy and
        /// the next lap pools the head.
        /// </summary>
        private bool _headToDelete;

        /// <summary>
        /// Runs as a coroutine. It caches scene services, subscribes to events, hides the mesh and
        /// disables the collider, and yields one frame. CalculateInitialDistance reads
        /// _myTransform, so it must only run after Init.
        /// </summary>
        public IEnumerator Init()
        {
            _radarBase = Finder.FindRadarBase();
            _gameManager = FindObjectOfType<GameManager>();
            _playerManager = Finder.FindPlayerManager();
            _scoreManager = Finder.FindScoreManager();
            _beatsDetector = Finder.FindMetronomeDetector();
            _beatsGenerator = Finder.FindEnemiesHolder();
            _objectReference = Finder.FindObjectReference();
            _nextTheme = FindObjectOfType<NextTheme>();
            _arcGeneration = FindObjectOfType<ArcGeneration>();

            // Subscribes to the dispatcher, and OnDestroy must remove the same handlers.
            SubscribeToEvents();

            HideMesh();
            // Records the collider bounds while the collider is still enabled, then turns it off.
            CalculateCollider();
            _myTransform = transform;
            InternalSector = 0;
            
            EnabledToKill = true;

            yield return null;
        }
        
        /// <summary>
        /// The dispatcher events are static, so any handler left subscribed would keep running on a
        /// destroyed component. Every line here must mirror one subscription in SubscribeToEvents.
        /// </summary>
        private void OnDestroy()
        {
            core.EventDispatcher.AttackFailedEvent -= DisableTooCloseDetection;
            core.EventDispatcher.AttackEnemyBasicEvent -= AttackEnemyBasicLaunched;
            core.EventDispatcher.AttackDoubleEnemiesEvent -= AttackDoubleEnemies;
            core.EventDispatcher.AttackSecondaryEnemiesEvent -= AttackSecondaryEnemies;
            
            core.EventDispatcher.EnemyBReleaseEvent -= ReleaseEnemyB;
            core.EventDispatcher.EnemyBReleaseMidEvent -= ReleasedEnemyBOnMid;
            core.EventDispatcher.EnemyBHeadMissEvent -= MissedEnemyB;
            core.EventDispatcher.AttackHoldEvent -= DestroyingArcEnemyB;
            core.EventDispatcher.AttackDoubleHoldEvent -= DestroyingDoubleArcEnemyB;
            core.EventDispatcher.EnemyDoubleReleaseEvent -= ReleaseEnemyBDual;
            core.EventDispatcher.EnemyBReleaseMidEventDouble -= ReleasedEnemyBOnMidDual;
            
            core.EventDispatcher.ArcDestroyedEvent -= ArcDestroyed;
            core.EventDispatcher.ShowAllEnemiesEvent -= RevealEnemy;
            core.EventDispatcher.SongEndedEvent -= ResetOnSongEnd;
            core.EventDispatcher.GameEndedEvent -= ResetOnSongEnd;
            core.EventDispatcher.ShowCollidersEvent -= SwitchColliderArea;
            
            core.EventDispatcher.AutoplayEvent -= AutoplayDebugAction;
            core.EventDispatcher.AutoplayPerfectEvent -= AutoplayPerfectDebugAction;
            core.EventDispatcher.NextLapEvent -= NextLapReset;
        }

        private void SubscribeToEvents()
        {
            core.EventDispatcher.AttackFailedEvent += DisableTooCloseDetection;
            core.EventDispatcher.AttackEnemyBasicEvent += AttackEnemyBasicLaunched;
            core.EventDispatcher.AttackDoubleEnemiesEvent += AttackDoubleEnemies;
            core.EventDispatcher.AttackSecondaryEnemiesEvent += AttackSecondaryEnemies;
            
            core.EventDispatcher.EnemyBReleaseEvent += ReleaseEnemyB;
            core.EventDispatcher.EnemyBReleaseMidEvent += ReleasedEnemyBOnMid;
            core.EventDispatcher.EnemyBHeadMissEvent += MissedEnemyB;
            core.EventDispatcher.AttackHoldEvent += DestroyingArcEnemyB;
            core.EventDispatcher.AttackDoubleHoldEvent += DestroyingDoubleArcEnemyB;
            core.EventDispatcher.EnemyDoubleReleaseEvent += ReleaseEnemyBDual;
            core.EventDispatcher.EnemyBReleaseMidEventDouble += ReleasedEnemyBOnMidDual;
            
            core.EventDispatcher.ArcDestroyedEvent += ArcDestroyed;
            core.EventDispatcher.ShowAllEnemiesEvent += RevealEnemy;
            core.EventDispatcher.SongEndedEvent += ResetOnSongEnd;
            core.EventDispatcher.GameEndedEvent += ResetOnSongEnd;
            core.EventDispatcher.ShowCollidersEvent += SwitchColliderArea;
            
            core.EventDispatcher.AutoplayEvent += AutoplayDebugAction;
            core.EventDispatcher.AutoplayPerfectEvent += AutoplayPerfectDebugAction;
            core.EventDispatcher.NextLapEvent += NextLapReset;

            // Plain assignment rather than +=, so this replaces any completion callback the
            // animator already had.
            SpriteAnimator.AnimationCompleted = AnimationCompleted;
        }
        
        private void HideMesh()
        {
            Mesh.enabled = false;
        }

        /// <summary>
        /// Records the start distance that sets the step size for MoveTransform. Tutorial enemies
        /// that are neither head nor body take one step at once. Example: with PositionInRadar 10
        /// units from the center, the new distance is 10 − 10 × 0.255 = 7.45, so PositionInRadar
        /// must already be set before this call.
        /// </summary>
        public void CalculateInitialDistance()
        {
            _initialDistanceFromCenter = Vector3.Distance(Finder.FindRadarBase().GetCenter(), _myTransform.position);
            DistanceFromCenter = _initialDistanceFromCenter;

            if (EnemyFromTutorial)
            {
                if (EnemyBTag != "head" && EnemyBTag != "body")
                {
                    // A tutorial tail first drags the other B parts forward, then redraws the arc
                    // once it has moved itself.
                    if (EnemyBTag == "tail")
                    {
                        MoveEntireEnemyB();
                    }

                    DistanceFromCenter = Vector3.Distance(_radarBase.GetCenter(), PositionInRadar) -
                                         (_initialDistanceFromCenter * 0.255f);

                    PositionInRadar = RadarUtils.PlaceOnRadar(_radarBase.GetCenter(), AngleInRadar, DistanceFromCenter);

                    _myTransform.position = PositionInRadar;

                    if (EnemyBTag == "tail")
                    {
                        ReDrawSpline();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the bounds while the collider is on, then disables it. ReturnColliderCenter
        /// refreshes the center later.
        /// </summary>
        public void CalculateCollider()
        {
            _enemyCollider2D = BeatCollider;
            ColliderCenter = _enemyCollider2D.bounds.center;
            ColliderRadius = _enemyCollider2D.bounds.extents;
            _enemyCollider2D.enabled = false;
        }

        public void ResetEnemySectors()
        {
            Sector = 3;
            InternalSector = 0;
            _canMove = true;
        }

        /// <summary>
        /// Puts every gameplay field back to its pooled default and restores the plain BeatA
        /// sprite. _canMove is left false here, so FullReset must call ResetEnemySectors afterwards
        /// to set it true again.
        /// </summary>
        public void ResetEnemyData()
        {
            InPool = true;
            HasToBeUndetected = false;
            BodyDestroyed = false;
            IsDead = false;
            EnabledToKill = true;
            EnemyFromTutorial = false;
            ArcIsDestroyed = false;
            BringToPool = false;

            _arcBeingDestroyed = false;
            _repositioningHead = false;
            _headReachedCenter = false;
            
            _attackedDualD = _attackedDualDBehind = false;

            Mesh.enabled = true;

            HeadSibling = null;
            TailSibling = null;

            ContainerParent = null;
            InMetronome = false;

            EnemySprite.color = Colors.White;
            _canMove = false;
            
            _stayInTrigger = _bodyInTrigger = SinkedMiss = TailLeftAlone = false;

            // An empty tag marks a non-B enemy, and the release handlers test for "" to skip such
            // enemies.
            EnemyBTag = EnemyRTag = "";
            EnemyTutorialControl = "";

            EnemyDLife = -1;

            EnemySprite.SetSprite(EnemyACollection, "BeatA");
            EnemyType = "BeatA";

            MissCollider.SetActive(false);

            _revealingEnemies = false;

            WasEnemyDBefore = WasEnemyBBefore = false;

            _showingDangerAnimation = _settingDefaultSprite = false;

            Score = 0;

            PositionInRadar = Vector3.zero;
            DistanceFromCenter = 0.0f;
            ColliderCenter = new Vector3(-100.0f, -100.0f, 0.0f);
            ColliderRadius = new Vector3(0.2f, 0.2f, 0.0f);
            EnemyTime = 0.0f;
            Quarter = 0;
            PosInCircle = 0;
            _headToDelete = false;
        }

        /// <summary>
        /// Only clears HasToBeUndetected for quarters other than 2, 3 and 4. EnabledToKill is left
        /// as it was in that case, so an enemy that was already disabled stays disabled.
        /// </summary>
        public void SetUndetectableOrNot()
        {
            if (Quarter == 2 || Quarter == 3 || Quarter == 4)
            {
                EnabledToKill = false;
                HasToBeUndetected = true;
            }
            else
            {
                HasToBeUndetected = false;
            }
        }

        /// <summary>
        /// Picks the type from substrings of the GameObject name; any name without the first three
        /// markers becomes BeatD. Then turns on the miss collider where it applies.
        /// </summary>
        public void SetEnemyType()
        {
            if (gameObject.name.Contains("EnemyType1_"))
            {
                EnemyType = "BeatA";
            }
            else if (gameObject.name.Contains("EnemyType2_"))
            {
                EnemyType = "BeatB";
            }
            else if (gameObject.name.Contains("EnemyType3_"))
            {
                EnemyType = "BeatR";
            }
            else
            {
                EnemyType = "BeatD";
            }
            
            SetMissCollider();
        }

        /// <summary>
        /// Only A, D and B heads get a miss collider; B bodies, tails and R enemies keep it off.
        /// </summary>
        private void SetMissCollider()
        {
            if (EnemyType == "BeatA" || EnemyType == "BeatD" || EnemyBTag == "head")
            {
                SetActiveMissCollider();
            }
        }

        public void SetActiveMissCollider()
        {
            MissCollider.SetActive(true);
        }

        /// <summary>
        /// Makes the mesh visible but transparent and pops the scale from zero to one with an
        /// elastic ease. When the pop finishes, the compass mark is flagged as in the radar. Tails
        /// skip the pop and keep their scale.
        /// </summary>
        private void AppearBounce()
        {
            if (EnemyBTag == "body" || IsDead || InPool)
            {
                return;
            }
            
            Mesh.enabled = true;
            
            EnemySprite.color = Colors.Transparent;
            
            if (EnemyBTag != "tail")
            {
                _myTransform.localScale = Vector3.zero;

                _myTransform.DOScale(Vector3.one, 0.3f)
                    .SetEase(Ease.OutElastic)
                    .OnComplete(ShowWaveSprite);
            }
        }

        private void ShowWaveSprite()
        {
            CompassMarkScaling.InRadar = true;
        }

        /// <summary>
        /// Runs on each new lap, for heads only. A head whose tail is gone, or whose tail has been
        /// renamed "Beat" by FullReset after pooling, is treated as orphaned. The first lap tears
        /// down the whole container and sets _headToDelete; if the head is still around on a later
        /// lap, it is pooled directly.
        /// </summary>
        private void NextLapReset()
        {
            if(InPool || EnemyBTag != "head")
                return;

            if (TailSibling == null || TailSibling.gameObject.name == "Beat")
            {
                if (_headToDelete)
                {
                    _beatsGenerator.AssignBeatBackToPool(this);
                }
                else
                {
                    Debug.Log("Head without TAIL");
                    _headToDelete = true;
                    DestroyWholeEnemyB(_myTransform.parent);
                }
            }
        }

        /// <summary>
        /// Kills any pending last-alpha fade so it cannot undo the reveal, then plays the idle clip
        /// and fades to full opacity. _revealingEnemies blocks later SetLastAlpha fades.
        /// </summary>
        private void RevealEnemy()
        {
            if (EnemyBTag == "body" || InPool)
            {
                return;
            }

            _revealingEnemies = true;

            _lastAlphaSequence.Kill();

            SpriteAnimator.Play(EnemyType + "_Idle");
            SetAlphaRevealed();
        }

        private void SetAlphaRevealed()
        {
            Mesh.enabled = true;
            EnemySprite.DOFade(1.0f, 0.35f);
        }

        /// <summary>
        /// Announces the arrow, pops the enemy in and enables its arc if it is a head. Then the
        /// tint is chosen: full white when it can be killed now, the missed opacity when something
        /// blocks it in front, and 25% alpha when EnabledToKill is off.
        /// </summary>
        public void ShowItself()
        {
            if (EnemyBTag == "body" || IsDead || InPool)
            {
                return;
            }

            core.EventDispatcher.OnShowArrowBeat(this);

            AppearBounce();
            AppearSpline();

            if (EnabledToKill)
            {
                if (IsKillable())
                {
                    SpriteAnimator.Sprite.color = Colors.White;
                }
                else
                {
                    EnemySprite.DOFade(_gameManager.EnemyMissedOpacity, 0.01f);
                }
            }
            else
            {
                // Colors.Transparent with its alpha raised to 0.25 gives the dimmed look used for
                // disabled notes.
                var transparent = Colors.Transparent;
                transparent.a = 0.25f;
                SpriteAnimator.Sprite.color = transparent;
            }
        }

        /// <summary>
        /// Setting _settingDefaultSprite here stops StartAnimationDanger from replacing the sprite
        /// set below.
        /// </summary>
        public void SetDefaultBeat()
        {
            _settingDefaultSprite = true;
            SpriteAnimator.Stop();
            SetDefaultSprite();
        }

        /// <summary>
        /// BeatA sprites depend on history: a former B tail gets "BeatBTail", and a former B head
        /// or body gets "BeatB". A former D gets "BeatDSingle" while EnemyDLife is -1. If both
        /// flags are set, the D sprite is applied last and wins. BeatR has no case, so its sprite
        /// is left unchanged.
        /// </summary>
        private void SetDefaultSprite()
        {
            switch (EnemyType)
            {
                case "BeatA":
                    if (!WasEnemyBBefore && !WasEnemyDBefore)
                        EnemySprite.SetSprite(EnemyACollection, EnemyType);
                    else
                    {
                        if (WasEnemyBBefore)
                            EnemySprite.SetSprite(EnemyBCollection, EnemyBTag == "tail" ? "BeatBTail" : "BeatB");
                        if (WasEnemyDBefore)
                        {
                            EnemySprite.SetSprite(EnemyDCollection, EnemyDLife == -1 ? "BeatDSingle" : "BeatD");
                        }
                    }
                    break;
                case "BeatB":
                    EnemySprite.SetSprite(EnemyBCollection, EnemyBTag == "tail" ? "BeatBTail" : EnemyType);
                    break;
                case "BeatD":
                    EnemySprite.SetSprite(EnemyDCollection, EnemyType);
                    break;
            }
        }

        /// <summary>
        /// An enemy in Sector 1 can always be killed. Otherwise it can be killed when nothing lies
        /// ahead on its slot, or when no children were found at all (count -1). A single enemy
        /// ahead blocks it only if that enemy is a D with an extra life, and two enemies ahead
        /// always block it.
        /// </summary>
        private bool IsKillable()
        {
            if (Sector == 1)
                return true;

            var enemiesInFront = CountFrontEnemies();

            if (enemiesInFront == 0)
            {
                return true;
            }

            if (enemiesInFront == 1)
            {
                if (_enemyInFrontFirst.EnemyType == "BeatD" && _enemyInFrontFirst.EnemyDLife > -1)
                {
                    return false;
                }

                return true;
            }

            if (enemiesInFront == 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns -1 when the holder has no children. Otherwise it counts the non-body enemies on
        /// the same PosInCircle with a lower Sector, scanning loose enemies and the enemies inside
        /// containers. The first match is remembered for IsKillable. Counting stops being useful at
        /// two, since IsKillable makes no further distinction above that.
        /// </summary>
        public int CountFrontEnemies()
        {
            var parent = _objectReference.EnemiesHolder.transform;

            if (parent.childCount <= 0)
            {
                return -1;
            }

            var enemiesInFront = 0;
            bool foundFirst = false;
            
            for (var i = 0; i <= parent.childCount - 1; i++)
            {
                var child = parent.GetChild(i);

                if (child.name.Contains("Container") && child.transform.childCount != 0)
                {
                    // The bound childCount − 1 leaves out each container's last child, which is
                    // the slot this file reads as the arc. The break below only leaves the loop
                    // over that container.
                    for (var j = 0; j < child.transform.childCount - 1; j++)
                    {
                        var enemy = child.transform.GetChild(j).GetComponent<EnemyBehavior>();

                        if (enemy != null && enemy.EnemyBTag != "body"
                                          && enemy.PosInCircle == PosInCircle && enemy.Sector < Sector)
                        {
                            if (!foundFirst)
                            {
                                foundFirst = true;
                                _enemyInFrontFirst = enemy;
                            }

                            enemiesInFront++;

                            if (enemiesInFront == 2)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    var enemy = child.GetComponent<EnemyBehavior>();
                    if (enemy != null && enemy.PosInCircle == PosInCircle && enemy.Sector < Sector)
                    {
                        if (!foundFirst)
                        {
                            foundFirst = true;
                            _enemyInFrontFirst = enemy;
                        }

                        enemiesInFront++;

                        // Outside containers, reaching two ends the whole scan.
                        if (enemiesInFront == 2)
                        {
                            break;
                        }
                    }
                }
            }

            return enemiesInFront;
        }
        
        /// <summary>
        /// Same gates as ShowItself. Resets the sprite through SetDefaultBeat, pops the enemy in
        /// and forces it to full white, whatever its killable state.
        /// </summary>
        public void ShowEntirely()
        {
            if (EnemyBTag == "body" || IsDead || InPool)
            {
                return;
            }
            
            Mesh.enabled = true;

            SpriteAnimator.Stop();
            SetDefaultBeat();
            
            AppearBounce();

            SpriteAnimator.Sprite.color = Colors.White;
        }

        /// <summary>
        /// Only a head turns the arc on. The arc is looked up as the container's last child, and
        /// nothing happens if that child has no LineRenderer.
        /// </summary>
        private void AppearSpline()
        {
            if (EnemyBTag != "head")
            {
                return;
            }
            
            var arcObject = _myTransform.parent.GetChild(_myTransform.parent.childCount - 1)?.GetComponent<LineRenderer>();

            if (arcObject != null)
            {
                arcObject.enabled = true;
            }
        }

        /// <summary>
        /// Always starts the hit check, which does nothing above Sector 1. The wait-then-step
        /// coroutine starts only while _canMove is set and the enemy is still above Sector 1;
        /// WaitToMove clears _canMove, so repeated calls cannot stack the movement.
        /// </summary>
        public void StartToMove()
        {
            if (IsDead || InPool)
            {
                return;
            }

            StartCoroutine(CheckKillPlayer());
            
            if (_canMove && Sector > 1)
            {
                StartCoroutine(WaitToMove());
            }
        }

        /// <summary>
        /// Runs when the enemy enters the metronome with autoplay on. Perfect autoplay plays the
        /// perfect break and scores EXCELLENT without asking the detector. Normal autoplay runs the
        /// same chain as a player press at the detector's position, then the secondary and hold
        /// handlers.
        /// </summary>
        public void AttackAutoplay()
        {
            var position = _beatsDetector.GetCollidingBeatPosition(this);

            if (AutoPlayPerf)
            {
                PlayDestroyAnimation(EnemyType + "_Break_Perfect");
                
                _scoreManager.SetScoreType(this, ScoreManager.ScoreSections.EXCELLENT, 1);
                _scoreManager.UpdateScore();
                
            }
            else
            {
                // A body never enters the detector's list, so there is nothing to attack.
                if (position < 0) return;
                AttackLaunched(EnemyType, position);
                AttackSecondaryEnemies();
                DestroyingArcEnemyB();
            }
        }

        /// <summary>
        /// Every enemy receives this event, and each one checks whether it is the colliding target
        /// itself. Tails whose arc is still standing, bodies and hidden notes drop to
        /// CheckProperBeat. A D takes the one-life path; other enemies set up their head state,
        /// then launch the attack.
        /// </summary>
        private void AttackEnemyBasicLaunched(string enemyType)
        {
            var closestBeat = this;

            if (CheckBasicNodeEnemy() && _beatsDetector.CheckCollidingBeat(closestBeat)
                && !CheckIfTailBeat(closestBeat) && !CheckIfBodyBeat(closestBeat) && !closestBeat.HasToBeUndetected)
            {
                if (!closestBeat.EnabledToKill)
                {
                    DetectTooClose = false;
                    return;
                }

                var position = _beatsDetector.GetCollidingBeatPosition(closestBeat);

                // If this enemy is not first in the colliding list and the first one can still be
                // killed, the press belongs to that one, so this instance backs off.
                if (position > 0 && _beatsDetector.CollidingBeats[0].EnabledToKill)
                {
                    DetectTooClose = false;
                    return;
                }
                
                if (EnemyType == "BeatD")
                {
                    SimpleAttackEnemyD(position);
                    return;
                }
                
                AttackHeadSetup(closestBeat, position, true);
                
                AttackLaunched(EnemyType, position);
            }
            else
            {
                CheckProperBeat(EnemyType);
                DetectTooClose = false;
            }
        }

        /// <summary>
        /// Runs for a two-key press. A D in front of a D, or a D at position 1 or 2 behind a body,
        /// takes the dual-D path. Otherwise the press needs two colliding beats and acts only on
        /// the one at index 1. That beat takes the simple D path if it is a D; any other type
        /// counts a pair kill and is destroyed as "DoubleBeat".
        /// </summary>
        private void AttackDoubleEnemies()
        {
            var closestBeat = this;

            if (CheckBasicNodeEnemy() && _beatsDetector.CheckCollidingBeat(closestBeat)
                && closestBeat.EnemyBTag != "body" && closestBeat.EnemyBTag != "tail"
                && closestBeat.EnabledToKill && !closestBeat.HasToBeUndetected)
            {
                var position = 0;

                var collidingBeat = _beatsDetector.CollidingBeats[0];

                // Holds index 0 at first and is replaced by index 1 once the list has been checked
                // to hold two entries.
                var protoCollidingBeat = _beatsDetector.CollidingBeats[0];

                if (EnemyType == "BeatD" && collidingBeat.EnemyType == "BeatD" && !_attackedDualD)
                {
                    SpecialEnemyDAttackData(position);
                    return;
                }
                
                if (collidingBeat.EnemyBTag == "body" && !_attackedDualD && EnemyType == "BeatD")
                {
                    position = _beatsDetector.GetCollidingBeatPosition(this);
                    if (position == 1 || position == 2)
                    {
                        SpecialEnemyDAttackData(position);
                        return;
                    }
                }

                if (_beatsDetector.CollidingBeats.Count < 2)
                {
                    return;
                }
                
                if(closestBeat != _beatsDetector.CollidingBeats[1])
                    return;
                
                protoCollidingBeat = _beatsDetector.CollidingBeats[1];

                if (!_attackedDualD && collidingBeat.EnemyType != "BeatD")
                {
                    if (protoCollidingBeat.EnemyType == "BeatD" && closestBeat == protoCollidingBeat)
                    {
                        CheckSimpleAttackD();
                        return;
                    }
                    core.utilities.AchievementsManager.AddPairKills();
                    AttackHeadSetup(closestBeat, 1, false);
                    AttackLaunched("DoubleBeat", 0);
                }
            }
            else
            {
                CheckProperBeat(EnemyType);
            }
        }

        /// <summary>
        /// Gives the D two lives, reports the dual kill and destroys it at the given list position.
        /// _attackedDualD then blocks SimpleAttackEnemyD and the dual branches for 0.5 s.
        /// </summary>
        private void SpecialEnemyDAttackData(int position)
        {
            _attackedDualD = true;
            EnemyDLife = 2;
            core.EventDispatcher.OnEnemyDDualDestroyed();
            AttackLaunched("AttackDualD", position);
            StartCoroutine(DualDAttackUpdate());
        }

        /// <summary>
        /// Skips the work when fewer than two beats are colliding, unless autoplay is on. The front
        /// beat is hit as a secondary head and launched at index 0. A beat at index 2 or 3 that
        /// matches its own list slot is launched as "DoubleBeat"; a beat at index 1 gets only the
        /// head setup. D enemies always take the simple D path.
        /// </summary>
        private void AttackSecondaryEnemies()
        {
            if (_beatsDetector.CollidingBeats.Count < 2 && !AutoPlay && !AutoPlayPerf)
            {
                return;
            }

            var closestBeat = this;
            
            if (CheckBasicNodeEnemy() && _beatsDetector.CheckCollidingBeat(closestBeat)
                && closestBeat.EnemyBTag != "body" && closestBeat.EnemyBTag != "tail"
                && closestBeat.EnabledToKill && !closestBeat.HasToBeUndetected)
            {
                if (IsInFront(closestBeat))
                {
                    if (closestBeat.EnemyType == "BeatD")
                    {
                        CheckSimpleAttackD();
                        return;
                    }
                    AttackHeadSetup(closestBeat, 1, false);
                    AttackLaunched(EnemyType, 0);
                }
                else
                {
                    var position = _beatsDetector.GetCollidingBeatPosition(closestBeat);

                    AttackHeadSetup(closestBeat, position, false);

                    if (position > 1 && position <= 3 && IsInBack(closestBeat, position))
                    {
                        if (closestBeat.EnemyType == "BeatD")
                        {
                            CheckSimpleAttackD();
                            return;
                        }
                        AttackLaunched("DoubleBeat", position);
                    }
                }
            }
        }

        /// <summary>
        /// _attackedDualDBehind makes this fire once per D, and TransformDtoA clears it again. The
        /// attack is always sent to list position 1.
        /// </summary>
        private void CheckSimpleAttackD()
        {
            if (_attackedDualDBehind)
                return;

            _attackedDualDBehind = true;
            SimpleAttackEnemyD(1);
        }
        
        /// <summary>
        /// Does nothing while paused. Beats further back in the list than index 0 are destroyed at
        /// once. The front beat goes through DestroyDoubleBeat or DestroyBeat, which both check
        /// ShootFailed first, and DestroyBeat also checks whether the detector still calls it the
        /// closest beat.
        /// </summary>
        private void AttackLaunched(string enemyType, int listPosition)
        {
            if(_gameManager.OnPause)
                return;

            _beatsDetector.AttackLaunchedTo(enemyType, listPosition);

            if (listPosition > 0)
            {
                CompassMarkScaling.Sprite.color = Colors.Transparent;
                Destroyed();
            }
            else
            {
                if (enemyType == "DoubleBeat")
                {
                    DestroyDoubleBeat();
                    return;
                }
                DestroyBeat();
            }
                
        }

        /// <summary>
        /// Only acts on a B head that has not been hit yet. It records which key made the kill on
        /// the container. When several B enemies collide, only the head at the attacked list slot
        /// is marked hit. The tail is then made detectable, killable and visible.
        /// </summary>
        private void AttackHeadSetup(EnemyBehavior enemy, int position, bool principal)
        {
            if(enemy.EnemyBTag != "head" || enemy.HeadIsHit)
                return;

            if (ContainerParent == null)
            {
                ContainerParent = _myTransform.parent.GetComponent<EnemyContainerBehavior>();
            }
            
            ContainerParent.KilledByPrincipalKey = principal;
            ContainerParent.KilledBySecondaryKey = !principal;
            
            if (_beatsDetector.MoreEnemiesBColliding())
            {
                // A PlayerPrefs flag makes sure this achievement is unlocked and counted only
                // once.
                if (PlayerPrefs.GetInt("BlurredLines") == 0)
                {
                    core.utilities.AchievementsManager.UnlockAchievement("BlurLine");
                    PlayerPrefs.SetInt("BlurredLines", 1);
                    core.utilities.AchievementsManager.AddNewAchievementCompleted();
                }

                if (enemy == _beatsDetector.CollidingBeats[position])
                {
                    enemy.HeadIsHit = true;
                }
            }
            else
            {
                enemy.HeadIsHit = true;
            }
             
            // A head without a linked tail stops here, after HeadIsHit has been set.
            if(enemy.TailSibling == null)
                return;

            var tailSibling = enemy.TailSibling.GetComponent<EnemyBehavior>();
            if(tailSibling.HasToBeUndetected)
                tailSibling.HasToBeUndetected = false;
            tailSibling.EnabledToKill = true;
            tailSibling.Mesh.enabled = true;
            tailSibling.ShowItself();
        }
        
        /// <summary>
        /// Takes one life, sends the attack, and plays a break clip without setting IsDead. When
        /// the clip ends, AnimationCompleted calls TransformDtoA if the count reached 1. Example:
        /// life 2 falls to 1, the enemy becomes a BeatA with the "BeatDSingle" sprite and
        /// EnemyDLife becomes -1.
        /// </summary>
        private void SimpleAttackEnemyD(int listPosition)
        {
            if(_gameManager.OnPause || _attackedDualD)
                return;

            EnemyDLife--;
            _beatsDetector.AttackLaunchedTo(EnemyType, listPosition);
            DestroyedFirstPartEnemyD();
        }

        /// <summary>
        /// Polls Time.time each frame and clears _attackedDualD 0.5 s after the dual attack began.
        /// </summary>
        private IEnumerator DualDAttackUpdate()
        {
            var startTime = Time.time;

            while (Time.time < startTime + 0.5f)
            {
                yield return null;
            }

            _attackedDualD = false;
        }

        private bool CheckEnemyType(string typeName)
        {
            return typeName == EnemyType;
        }

        private bool CheckBasicNodeEnemy()
        {
            return EnemyType == "BeatA" || EnemyType == "BeatB" || EnemyType == "BeatR" || EnemyType == "BeatD";
        }

        /// <summary>
        /// A tail counts as a protected tail only while this instance's arc is still up.
        /// </summary>
        private bool CheckIfTailBeat(EnemyBehavior beat)
        {
            return beat.EnemyBTag == "tail" && !ArcIsDestroyed;
        }

        private bool CheckIfBodyBeat(EnemyBehavior beat)
        {
            return beat.EnemyBTag == "body";
        }

        private void CheckProperBeat(string typeName)
        {
            if(!_beatsDetector.CheckCollidingBeat(this))
                return;
            
            if (typeName != EnemyType)
            {
                _playerManager.AttackFailed();
                DetectTooClose = false;
            }
        }

        /// <summary>
        /// IsInFront checks index 0 of the detector's list, and IsInBack checks a given index. Both
        /// assume the list is long enough for that index.
        /// </summary>
        private bool IsInFront(EnemyBehavior enemy)
        {
            return enemy == _beatsDetector.CollidingBeats[0];
        }

        private bool IsInBack(EnemyBehavior enemy, int position)
        {
            return enemy == _beatsDetector.CollidingBeats[position];
        }

        /// <summary>
        /// Runs when the principal key is released. Only a tail that stayed inside the metronome
        /// trigger while the container records a principal kill is destroyed, and only once its
        /// head is dead or missing.
        /// </summary>
        private void ReleaseEnemyB()
        {
            if (ContainerParent == null)
            {
                ContainerParent = _myTransform.parent.GetComponent<EnemyContainerBehavior>();
            }

            if (_stayInTrigger && EnemyBTag != "" && ContainerParent.KilledByPrincipal())
            {
                if(CheckIfTailBeat(this) && !HeadIsDead())
                    return;
                
                _arcBeingDestroyed = false;
                AttackLaunchedToEnemyBTail("BeatB");
            }
        }
        
        /// <summary>
        /// Same as ReleaseEnemyB, but tied to the container's secondary-key kill.
        /// </summary>
        private void ReleaseEnemyBDual()
        {
            if (ContainerParent == null)
            {
                ContainerParent = _myTransform.parent.GetComponent<EnemyContainerBehavior>();
            }
            
            if (_stayInTrigger && EnemyBTag != "" && ContainerParent.KilledBySecondary())
            {
                if(CheckIfTailBeat(this) && !HeadIsDead())
                    return;
                
                _arcBeingDestroyed = false;
                AttackLaunchedToEnemyBTail("BeatB");
            }
        }

        /// <summary>
        /// Only tails get through while the game is not paused, so other B parts that pass the
        /// release checks do nothing here.
        /// </summary>
        private void AttackLaunchedToEnemyBTail(string enemyType)
        {
            if(_gameManager.OnPause || EnemyBTag != "tail")
                return;

            _beatsDetector.AttackLaunchedToEnemyBTail(this, enemyType);
            DestroyTailBeat(this);
        }

        /// <summary>
        /// Runs when the principal key is let go before the tail is reached. With no body in the
        /// trigger, a hit head in the metronome is reset through the reposition path, and bodies or
        /// tails whose head was not hit only clear the container's key. Any other part falls
        /// through to CorrectHeadState. When a body is in the trigger, the tail is dimmed and the
        /// head is pulled back to this part.
        /// </summary>
        private void ReleasedEnemyBOnMid()
        {
            if (ContainerParent == null)
            {
                ContainerParent = _myTransform.parent.GetComponent<EnemyContainerBehavior>();
            }

            if (!_bodyInTrigger)
            {
                if (EnemyBTag == "head" && InMetronome && HeadIsHit && !ContainerParent.KilledByPrincipal())
                {
                    StopHitConditions();
                    _arcBeingDestroyed = false;
                    RepositionHeadOnPrincipal();
                    return;
                }

                if (EnemyBTag == "body" || EnemyBTag == "tail")
                {
                    if (!SiblingHeadIsHit() && !ContainerParent.KilledByPrincipal())
                    {
                        StopHitConditions();
                        ContainerParent.KilledByPrincipalKey = false;
                        return;
                    }
                }

                StopHitConditions();
                CorrectHeadState();
            }
            else
            {
                if (EnemyBTag == "body" || EnemyBTag == "tail")
                {
                    if (!SiblingHeadIsHit() && !ContainerParent.KilledByPrincipal())
                    {
                        StopHitConditions();
                        ContainerParent.KilledByPrincipalKey = false;
                        return;
                    }
                }

                StopHitConditions();
                _arcBeingDestroyed = false;
                SetDisabledEnemyBSibling();
                RepositionHeadOnPrincipal();
            }
        }
        
        /// <summary>
        /// Mirror of ReleasedEnemyBOnMid for the secondary key. In the body-in-trigger branch, the
        /// dimming and repositioning only happen while the container still reports a secondary
        /// kill.
        /// </summary>
        private void ReleasedEnemyBOnMidDual()
        {
            if (ContainerParent == null)
            {
                ContainerParent = _myTransform.parent.GetComponent<EnemyContainerBehavior>();
            }

            if (!_bodyInTrigger)
            {
                if (EnemyBTag == "head" && InMetronome && HeadIsHit && !ContainerParent.KilledBySecondary())
                {
                    StopHitConditions();
                    _arcBeingDestroyed = false;
                    RepositionHeadOnSecondary();
                    return;
                }

                if (EnemyBTag == "body" || EnemyBTag == "tail")
                {
                    if (!SiblingHeadIsHit() && !ContainerParent.KilledBySecondary())
                    {
                        StopHitConditions();
                        ContainerParent.KilledBySecondaryKey = false;
                        return;
                    }
                }

                StopHitConditions();
                CorrectHeadStateSecondary();
            }
            else
            {
                if (EnemyBTag == "body" || EnemyBTag == "tail")
                {
                    if (!SiblingHeadIsHit() && !ContainerParent.KilledBySecondary())
                    {
                        StopHitConditions();
                        ContainerParent.KilledBySecondaryKey = false;
                        return;
                    }
                }

                if(ContainerParent.KilledBySecondary())
                {
                    StopHitConditions();
                    _arcBeingDestroyed = false;
                    SetDisabledEnemyBSibling();
                    RepositionHeadOnSecondary();
                }
            }
            
        }

        /// <summary>
        /// Clears both the local first-killer flag and the player's BeingHit flag, so a later
        /// CheckKillPlayer can act again.
        /// </summary>
        private void StopHitConditions()
        {
            _isFirstKiller = _playerManager.BeingHit = false;
        }

        /// <summary>
        /// Applies only to a dead head in a principal kill: it restores the head through
        /// RepositionHead. CorrectHeadStateSecondary is the same check for the secondary key.
        /// </summary>
        private void CorrectHeadState()
        {
            if (EnemyBTag != "head" || !IsDead || !ContainerParent.KilledByPrincipal())
                return;
            
            _arcBeingDestroyed = false;
            RepositionHead(true);
        }
        
        private void CorrectHeadStateSecondary()
        {
            if (EnemyBTag != "head" || !IsDead || !ContainerParent.KilledBySecondary())
                return;
            
            _arcBeingDestroyed = false;
            RepositionHead(false);
        }

        /// <summary>
        /// Sent by a head that leaves the metronome alive. Every BeatB under the same parent dims
        /// to 25% and becomes unkillable.
        /// </summary>
        private void MissedEnemyB(Transform enemyHead)
        {
            if (EnemyType != "BeatB")
                return;
            
            if(enemyHead.IsChildOf(_myTransform.parent))
                SetDisabledEnemyB();
        }

        private void SetDisabledEnemyB()
        {
            SetAlphaEnemyB();
            EnabledToKill = false;
        }

        /// <summary>
        /// Dims the linked tail to 25% alpha and disables it. This assumes TailSibling is set.
        /// </summary>
        private void SetDisabledEnemyBSibling()
        {
            var disabledColor = Colors.Transparent;
            var tailSibling = TailSibling.GetComponent<EnemyBehavior>();

            tailSibling.EnemySprite.DOFade(0.25f, 0.1f);
            
            disabledColor.a = 0.25f;
            
            tailSibling.SpriteAnimator.Sprite.color = disabledColor;
            
            tailSibling.EnabledToKill = false;
        }

        private void RepositionHeadOnPrincipal()
        {
            if(!ContainerParent.KilledByPrincipal())
                return;
            
            RepositionHead(true);
        }
        
        private void RepositionHeadOnSecondary()
        {
            if(!ContainerParent.KilledBySecondary())
                return;
            
            RepositionHead(false);
        }

        /// <summary>
        /// The _repositioningHead flag stops a second call from starting while one is running. A
        /// head that is in the metronome or dead is simply revived to idle. Any other part clears
        /// the container's key flag, moves the head onto its own position and angle, revives the
        /// head, and pools the destroyed bodies together with itself.
        /// </summary>
        private void RepositionHead(bool killedByPrincipal)
        {
            if(ArcIsDestroyed || _repositioningHead)
                return;

            _repositioningHead = true;

            if (EnemyBTag == "head")
            {
                if (InMetronome || IsDead)
                {
                    IsDead = false;
                    SpriteAnimator.Play("BeatB_Idle");
                    _repositioningHead = false;
                    return;
                }
            }

            if (killedByPrincipal)
            {
                ContainerParent.KilledByPrincipalKey = false;
            }
            else
            {
                ContainerParent.KilledBySecondaryKey = false;
            }

            if (HeadSibling == null)
            {
                return;
            }

            // The head takes this part's world position, and PositionInRadar is copied from it so
            // the next MoveTransform step starts from there.
            HeadSibling.transform.position = _myTransform.position;
            var enemyBHead = HeadSibling.GetComponent<EnemyBehavior>();
            enemyBHead.PositionInRadar = enemyBHead.transform.position;
            enemyBHead.AngleInRadar = AngleInRadar;

            enemyBHead.IsDead = false;
            enemyBHead.HeadIsHit = false;

            enemyBHead.SpriteAnimator.Play("BeatB_Idle");
            
            DestroyBodies();
        }

        /// <summary>
        /// Scans from childCount − 2 down, skipping the last child (the arc). Only bodies marked
        /// BodyDestroyed are pooled, then this instance is pooled too.
        /// </summary>
        private void DestroyBodies()
        {
            // Backwards, as pooling takes the child out of the container.
            for (var i = _myTransform.parent.childCount - 2; i >= 0; i--)
            {
                var child = _myTransform.parent.GetChild(i);
                var enemyBBody = child.GetComponent<EnemyBehavior>();
                if (enemyBBody.BodyDestroyed)
                {
                    _beatsGenerator.AssignBeatBackToPool(enemyBBody);
                }
            }

            _beatsGenerator.AssignBeatBackToPool(this);

            _repositioningHead = false;
        }

        /// <summary>
        /// Pooling removes child 1 from the container, so the next part moves into index 1 each
        /// pass. When index 1 turns out to be the spline, only the head and arc are left; the head
        /// is pooled and the container destroyed. Example: head, body, body, tail, spline — the two
        /// bodies and the tail are pooled, then DestroyRemains runs.
        /// </summary>
        private void DestroyWholeEnemyB(Transform parent)
        {
            while (parent.childCount > 1)
            {
                if (parent.GetChild(1).gameObject.name.Contains("Spline"))
                {
                    DestroyRemains(parent);
                    return;
                }

                var enemyBBody = parent.GetChild(1).GetComponent<EnemyBehavior>();
                _beatsGenerator.AssignBeatBackToPool(enemyBBody);
            }
        }

        /// <summary>
        /// Pools the head at index 0, then destroys the container object together with whatever it
        /// still holds.
        /// </summary>
        private void DestroyRemains(Transform parent)
        {
            _headReachedCenter = false;
            var head = parent.GetChild(0).GetComponent<EnemyBehavior>();
            _beatsGenerator.AssignBeatBackToPool(head);
            Destroy(parent.gameObject);
        }

        /// <summary>
        /// Runs during a principal hold. A body in the trigger with a dead head is marked destroyed
        /// and flagged as part of an arc being cleared. The marked body is pooled later by
        /// MoveForward, ReDrawSpline or DestroyBodies.
        /// </summary>
        private void DestroyingArcEnemyB()
        {
            if (ContainerParent == null)
            {
                ContainerParent = _myTransform.parent.GetComponent<EnemyContainerBehavior>();
            }

            if (EnemyBTag == "body" && _bodyInTrigger && ContainerParent.KilledByPrincipal())
            {
                if(!HeadIsDead())
                    return;
                
                _arcBeingDestroyed = true;
                BodyDestroyed = true;
            }
        }
        
        /// <summary>
        /// Secondary-hold version: it also fades the head out before marking the body.
        /// </summary>
        private void DestroyingDoubleArcEnemyB()
        {
            if (EnemyBTag == "body" && _bodyInTrigger && ContainerParent.KilledBySecondary())
            {
                if(HeadSibling == null)
                    return;
                
                if(!HeadIsDead())
                    return;
                
                HeadSibling.GetComponent<tk2dSprite>().DOFade(0.0f, 0.1f);

                _arcBeingDestroyed = true;
                BodyDestroyed = true;
            }
        }

        /// <summary>
        /// A missing head counts as dead, so tails and bodies of an orphaned B can still be
        /// released.
        /// </summary>
        private bool HeadIsDead()
        {
            if (HeadSibling == null)
            {
                return true;
            }

            var head = HeadSibling.GetComponent<EnemyBehavior>();

            return (head.EnemyBTag == "head" && head.IsDead);
        }

        /// <summary>
        /// A missing head counts as not hit, which sends release handlers down the clear-key
        /// branch.
        /// </summary>
        private bool SiblingHeadIsHit()
        {
            if (HeadSibling == null)
            {
                return false;
            }
            
            var head = HeadSibling.GetComponent<EnemyBehavior>();

            return (head.EnemyBTag == "head" && head.HeadIsHit);
        }

        /// <summary>
        /// True when this part's head is the second entry of the detector's colliding list.
        /// </summary>
        private bool HeadIsDouble()
        {
            if(_beatsDetector.CollidingBeats.Count < 2)
                return false;

            if (HeadSibling == null)
            {
                return false;
            }

            return HeadSibling.GetComponent<EnemyBehavior>() == _beatsDetector.CollidingBeats[1];
        }

        /// <summary>
        /// When the detector reports a failed shot, the "too close" tracking is cleared instead.
        /// Otherwise the beat is destroyed only if the detector still calls it the closest beat.
        /// </summary>
        private void DestroyBeat()
        {
            if (_beatsDetector.ShootFailed)
            {
                DetectTooClose = false;
                return;
            }
            
            if (_beatsDetector.CheckClosestBeat(this))
            {
                CompassMarkScaling.Sprite.color = Colors.Transparent;
                Destroyed();
            }
        }

        /// <summary>
        /// Destroys the tail given as argument only when it still has the "tail" tag; the compass
        /// mark is cleared first.
        /// </summary>
        private void DestroyTailBeat(EnemyBehavior tail)
        {
            if (_beatsDetector.ShootFailed)
            {
                DetectTooClose = false;
                return;
            }
            
            if (tail.EnemyBTag == "tail")
            {
                CompassMarkScaling.Sprite.color = Colors.Transparent;
                Destroyed();
            }
        }

        private void DestroyDoubleBeat()
        {
            if (_beatsDetector.ShootFailed)
            {
                DetectTooClose = false;
                return;
            }

            CompassMarkScaling.Sprite.color = Colors.Transparent;
            Destroyed();
        }

        /// <summary>
        /// The metronome trigger drives hit windows. Every other layer is passed to CheckRadar.
        /// Hidden notes ignore the metronome window.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if(InPool || IsDead)
                return;
            
            if (other.gameObject.layer == (int)core.Layers.Metronome)
            {
                if (HasToBeUndetected)
                    return;
                
                InMetronome = true;

                // A tail entering the window stops its head's sparkle effect. This assumes
                // HeadSibling is set.
                if (EnemyBTag == "tail")
                {
                    EnemyBehavior head = HeadSibling.GetComponent<EnemyBehavior>();
                    _beatsDetector.StopSparkles(head);
                }

                // Autoplay attacks the moment the note enters the window.
                if (AutoPlay || AutoPlayPerf)
                {
                    AttackAutoplay();
                }
            }
            else
            {
                CheckRadar(other.gameObject.layer);
            }
        }

        /// <summary>
        /// Leaving the metronome trigger ends the hit window: report head misses, dim the note and
        /// schedule the next step.
        /// </summary>
        private void OnTriggerExit2D(Collider2D other)
        {
            if(InPool)
                return;
            
            if (other.gameObject.layer != (int)core.Layers.Metronome)
                return;
            
            if (HasToBeUndetected)
                return;
            
            if (EnemyBTag == "tail")
            {
                EnemyBehavior head = HeadSibling.GetComponent<EnemyBehavior>();
                _beatsDetector.StopSparkles(head);
            }
            
            // The B-part bookkeeping runs before the exit handling; bodies stop after
            // SetEnemyBStatus, because SetExitTrigger ignores them.
            SetEnemyBStatus();
            SetExitTrigger();
        }

        /// <summary>
        /// Keeps setting the per-frame flags the release and hold handlers read: bodies set
        /// _bodyInTrigger and tails set _stayInTrigger. SetEnemyBStatus clears both again on exit.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other)
        {
            if (InPool)
            {
                return;
            }
            
            if(HasToBeUndetected)
                return;
            
            if(EnemyBTag != "tail" && EnemyBTag != "body")
                return;
            
            if(other.gameObject.layer != (int)core.Layers.Metronome)
                return;

            if (EnemyBTag == "body")
            {
                _bodyInTrigger = true;
            }
            else
            {
                _stayInTrigger = true;
            }
        }
        
        /// <summary>
        /// Does nothing once the game has ended. Otherwise the enemy dims after the window, then
        /// StartToMove begins the next step or the hit check.
        /// </summary>
        private void SetExitTrigger()
        {
            if(_gameManager.GameHasEnded || EnemyBTag == "body")
                return;

            OnExitBeat();
            StartToMove();
        }

        /// <summary>
        /// Starts the 1.5 s sprite restore after a sunk miss. Then the enemy is dimmed to the
        /// missed opacity, its compass mark is hidden, it leaves the metronome state, and the
        /// slower last-alpha fade is queued.
        /// </summary>
        private void OnExitBeat()
        {
            if (_gameManager.GameHasEnded)
            {
                return;
            }

            if (SinkedMiss)
            {
                StartCoroutine(ResetMissedBeat());
            }
            
            EnabledToKill = false;
            
            if(!InPool)
                EnemySprite.DOFade(_gameManager.EnemyMissedOpacity, 0.01f);

            CompassMarkScaling.Sprite.color = Colors.Transparent;

            CompassMarkScaling.InRadar = false;
            
            InMetronome = false;
            
            SetLastAlpha();
        }

        /// <summary>
        /// Polls Time.time and, after 1.5 s, puts back the normal sprite and clears SinkedMiss.
        /// </summary>
        private IEnumerator ResetMissedBeat()
        {
            var startTime = Time.time;

            while (Time.time < startTime + 1.5f)
            {
                yield return null;
            }

            SetDefaultSprite();
            SinkedMiss = false;
        }

        /// <summary>
        /// Handles overlaps with colliders other than the metronome. Layer 19 makes a hidden enemy
        /// detectable and killable again. Layer 8 makes a visible non-body part killable, unless it
        /// is a sunk miss or a tail, resets any danger sprite, and shows it.
        /// </summary>
        private void CheckRadar(int layer)
        {
            if (IsDead || InPool)
            {
                return;
            }

            if (layer == 19)
            {
                if (IsDead && !HasToBeUndetected)
                {
                    _beatsGenerator.AssignBeatBackToPool(this);
                    return;
                }

                if (HasToBeUndetected)
                {
                    HasToBeUndetected = false;
                    EnabledToKill = true;
                }
            }
            else if (layer == 8)
            {
                if (!HasToBeUndetected)
                {
                    if(EnemyBTag == "body")
                        return;
                    
                    if (!SinkedMiss && EnemyBTag != "tail")
                    {
                        EnabledToKill = true;
                    }

                    if (_showingDangerAnimation)
                    {
                        SetDefaultBeat();
                    }

                    ShowItself();
                }
            }
        }

        /// <summary>
        /// A head leaving alive broadcasts a miss so its siblings dim, and a tail stops its head's
        /// sparkles. A body clears its trigger flag, adds a body-perfect spree when its head is
        /// dead, and scores the arc body by Sector when a hold is destroying the arc.
        /// </summary>
        private void SetEnemyBStatus()
        {
            switch (EnemyBTag)
            {
                case "head":
                    if (!IsDead)
                    {
                        core.EventDispatcher.OnEnemyHeadMiss(_myTransform);
                    }
                    return;
                case "body":
                    break;
                case "tail":
                    _stayInTrigger = false;
                    EnemyBehavior head = HeadSibling.GetComponent<EnemyBehavior>();
                    _beatsDetector.StopSparkles(head);
                    return;
                default:
                    return;
            }

            _bodyInTrigger = false;

            if (HeadIsDead())
            {
                _scoreManager.AddBodyPerfectSpree();
            }

            if (_arcBeingDestroyed)
            {
                _scoreManager.SetScoreArcBodies(Sector);
            }
        }

        /// <summary>
        /// Runs only while the enemy is alive. It clears the extra life, keeps the D look through
        /// WasEnemyDBefore and the "BeatDSingle" sprite, and re-arms the behind-D attack.
        /// </summary>
        private void TransformDtoA()
        {
            if (!IsDead)
            {
                EnemyDLife = -1;
                WasEnemyDBefore = true;
                EnemySprite.SetSprite(EnemyDCollection, "BeatDSingle");
                EnemyType = "BeatA";
                _attackedDualDBehind = false;
            }
        }

        /// <summary>
        /// Every enemy gets this event, and only parts in the same container as the arc act on it.
        /// The tail is queued to become a standalone BeatA, the head and bodies are pooled, and the
        /// arc object is destroyed.
        /// </summary>
        private void ArcDestroyed(Transform arcElement)
        {
            if(!ArcIsSibling(arcElement) || ArcIsDestroyed)
                return;
            
            CheckBodyBTransformToA(arcElement);
            ArcIsDestroyed = true;

            if (EnemyBTag == "head" || EnemyBTag == "body")
            {
                _beatsGenerator.AssignBeatBackToPool(this);
            }

            Destroy(arcElement.gameObject);
        }
        
        /// <summary>
        /// Treats the container's second-to-last child as the tail and marks it left alone, so
        /// CheckKillPlayer lets it hit without a live head.
        /// </summary>
        private void CheckBodyBTransformToA(Transform arcElement)
        {
            if(ArcIsDestroyed)
                return;

            var beatParent = arcElement.parent;

            var tailSibling = beatParent.GetChild(beatParent.childCount - 2).GetComponent<EnemyBehavior>();
            tailSibling.TailLeftAlone = true;
            
            StartCoroutine(TransformBtoA(tailSibling));
        }

        /// <summary>
        /// After one second, a tail that is still tagged and alive loses its B links and becomes a
        /// BeatA with the B sprite. WasEnemyBBefore then keeps the B clips in use for it.
        /// </summary>
        private IEnumerator TransformBtoA(EnemyBehavior tailSibling)
        {
            var startTime = Time.time;

            while (Time.time < startTime + 1.0f)
            {
                yield return null;
            }
            
            if (tailSibling.EnemyBTag == "tail" && !tailSibling.IsDead)
            {
                tailSibling.EnemySprite.SetSprite(EnemyBCollection, "BeatB");
                tailSibling.WasEnemyBBefore = true;
                tailSibling.EnemyBTag = "";
                tailSibling.HeadIsHit = false;
                tailSibling.HeadSibling = null;
                tailSibling.TailSibling = null;
                tailSibling.ContainerParent = null;
                tailSibling.EnemyType = "BeatA";
            }
        }

        private bool ArcIsSibling(Transform arcElement)
        {
            var myParent = _myTransform.parent;
            var otherParent = arcElement.parent;

            return myParent == otherParent;
        }

        private void StopSpree()
        {
            if(IsDead || EnemyBTag == "body")
                return;
            
            _scoreManager.ShowFailedSpree();
        }

        /// <summary>
        /// Slowly fades enemies beyond Sector 2 to the final opacity. It is skipped while pooled,
        /// after the game ends, or while a reveal is in progress.
        /// </summary>
        private void SetLastAlpha()
        {
            if(InPool || _gameManager.GameHasEnded || _revealingEnemies || Sector <= 2)
                return;
            
            _lastAlphaSequence = EnemySprite.DOFade(_gameManager.EnemyFinalOpacity, _gameManager.EnemyTransitionTime);
        }

        /// <summary>
        /// Tails are shown first so the 25% dim is visible on them.
        /// </summary>
        private void SetAlphaEnemyB()
        {
            if (EnemyBTag == "tail")
            {
                Mesh.enabled = true; 
            }
            
            var disabledColor = Colors.Transparent;
            
            EnabledToKill = false;

            EnemySprite.DOFade(0.25f, 0.1f);
            
            disabledColor.a = 0.25f;
            
            SpriteAnimator.Sprite.color = disabledColor;
        }

        /// <summary>
        /// Each round flashes the fail colour, then goes transparent, in 0.15 s steps. Rounds 0 to
        /// 3 repeat the flash, and count 4 settles on white, so there are four flashes lasting
        /// about 1.35 s in total.
        /// </summary>
        private void BeatFlickerIn(int count = 0)
        {
            if (count >= 4)
            {
                SpriteAnimator.Sprite.DOColor(Colors.White, 0.15f);
            }
            else
            {
                SpriteAnimator.Sprite.DOColor(Colors.LineAttack.FailShot, 0.15f).OnComplete(() => BeatFlickerOut(count));
            }
        }

        private void BeatFlickerOut(int count)
        {
            SpriteAnimator.Sprite.DOColor(Colors.Transparent, 0.15f).OnComplete(() =>
            {
                BeatFlickerIn(count + 1);
            });
        }

        /// <summary>
        /// Heads and bodies never move themselves; a body marked destroyed is pooled here instead.
        /// A tail with an intact arc drags every other part first, then moves itself and drops a
        /// Sector. Reaching Sector 1 switches to the danger sprite.
        /// </summary>
        private void MoveForward()
        {
            if (InPool || IsDead || Sector <= 0 || _gameManager.GameHasEnded ||
                EnemyBTag == "head" || EnemyBTag == "body")
            {
                if (EnemyBTag == "body" && BodyDestroyed)
                {
                    _beatsGenerator.AssignBeatBackToPool(this);
                }

                return;
            }

            _canMove = true;

            if (EnemyBTag == "tail" && !ArcIsDestroyed)
            {
                MoveEntireEnemyB();
            }

            MoveTransform();

            Sector--;

            if (Sector == 1)
            {
                SetDangerSprite();
            }
        }

        /// <summary>
        /// Each step moves the enemy inward by 0.255 of its start distance; once the remaining
        /// distance is not larger than that, it snaps to the center. Example: a start distance of
        /// 10 gives 10 → 7.45 → 4.9 → 2.35, then the center. After a step every part except a body
        /// can be killed again.
        /// </summary>
        public void MoveTransform()
        {
            if (InPool || IsDead)
            {
                return;
            }
            
            if (DistanceFromCenter > _initialDistanceFromCenter * 0.255f)
            {
                DistanceFromCenter = Vector3.Distance(_radarBase.GetCenter(), PositionInRadar) -
                                     (_initialDistanceFromCenter * 0.255f);

                PositionInRadar = RadarUtils.PlaceOnRadar(_radarBase.GetCenter(), AngleInRadar, DistanceFromCenter);

                _myTransform.position = PositionInRadar;

                AppearEnemy();

                if (EnemyBTag == "tail" && !ArcIsDestroyed)
                {
                    ReDrawSpline();
                }
            }
            else
            {
                _myTransform.position = _radarBase.GetCenter();
            }

            if (SinkedMiss)
            {
                SetDefaultSprite();
            }

            SinkedMiss = false;

            if (EnemyBTag == "body")
            {
                return;
            }

            EnabledToKill = true;
        }

        /// <summary>
        /// Waits EnemyWaitMoveTime seconds. One second before the end it announces the move, and
        /// half a second before it plays the disappear clip. Example: a wait of 3 s gives the event
        /// at 2 s, the fade-out at 2.5 s and MoveForward at 3 s, which is skipped if the enemy was
        /// pooled meanwhile.
        /// </summary>
        private IEnumerator WaitToMove()
        {
            var showAppearAnim = false;
            var setBeatMoved = false;

            _canMove = false;

            var startTime = Time.time;
            
            while (Time.time < startTime + _gameManager.EnemyWaitMoveTime)
            {
                if(!setBeatMoved && Time.time >= startTime + _gameManager.EnemyWaitMoveTime - 1f)
                {
                    core.EventDispatcher.OnBeatMoved(this);
                    setBeatMoved = true;
                }
                
                if (!showAppearAnim && Time.time >= startTime + _gameManager.EnemyWaitMoveTime - 0.5f)
                {
                    showAppearAnim = true;
                    DisappearEnemy();
                }
                
                yield return null;
            }

            if(!InPool)
                MoveForward();
        }

        /// <summary>
        /// The clip name follows the enemy's history first, then whether it is a tail, then its
        /// type prefix. The clip goes through PlayDestroyAnimation, so it only starts if nothing
        /// else is playing.
        /// </summary>
        private void DisappearEnemy()
        {
            var disappearAnimationName = "";

            if (WasEnemyDBefore)
            {
                disappearAnimationName = "BeatD_DisappearSingle";
            }
            else if (WasEnemyBBefore)
            {
                disappearAnimationName = "BeatB_Disappear";
            }
            else if(EnemyBTag == "tail")
            {
                disappearAnimationName = "BeatBTail_Disappear";
            }
            else
            {
                disappearAnimationName = EnemyType + "_Disappear";
            }
            
            PlayDestroyAnimation(disappearAnimationName);
        }
        
        /// <summary>
        /// Mirrors DisappearEnemy with "_Appear" clips. AnimationCompleted ignores these clips
        /// while the enemy is alive.
        /// </summary>
        private void AppearEnemy()
        {
            var appearAnimationName = "";
            
            if (WasEnemyDBefore)
            {
                appearAnimationName = "BeatD_AppearSingle";
            }
            else if (WasEnemyBBefore)
            {
                appearAnimationName = "BeatB_Appear";
            }
            else if(EnemyBTag == "tail")
            {
                appearAnimationName = "BeatBTail_Appear";
            }
            else
            {
                appearAnimationName = EnemyType + "_Appear";
            }

            PlayDestroyAnimation(appearAnimationName);
        }

        /// <summary>
        /// Called on the tail. It steps every earlier child, leaving out the tail at childCount − 2
        /// and the arc at the end. The loop stops at the first child that is a container or has no
        /// EnemyBehavior. A head that reaches Sector 1 gets the danger sprite.
        /// </summary>
        public void MoveEntireEnemyB()
        {
            if(IsDead || _myTransform == null)
                return;
            
            for (var i = 0; i < _myTransform.parent.childCount - 2; i++)
            {
                var child = _myTransform.parent.GetChild(i);

                if (child == null || child.name.Contains("Container"))
                    return;
                
                var bodyBeat = child.GetComponent<EnemyBehavior>();

                if (bodyBeat == null)
                    return;
                
                bodyBeat.MoveTransform();
                
                bodyBeat.Sector--;

                if (bodyBeat.EnemyBTag == "head" && bodyBeat.Sector == 1)
                {
                    bodyBeat.SetDangerSprite();
                }
            }
        }

        /// <summary>
        /// Snaps the enemy to the arc section for newTime. It stays where it is if the position is
        /// unchanged or if another enemy already sits there. B containers and other parents use
        /// different occupancy checks. PositionInRadar is updated even when the transform does not
        /// move.
        /// </summary>
        public void MoveToClosestBeat(float newTime, int sectionsPerCycle)
        {
            var position = RadarUtils.GetSectionInArc(sectionsPerCycle, newTime);

            var angleInRadar = RadarUtils.AngleInRadar(false, sectionsPerCycle, position);

            var previousPosition = PositionInRadar;

            PositionInRadar = RadarUtils.PlaceOnRadar(_radarBase.GetCenter(), angleInRadar, DistanceFromCenter);

            if (previousPosition == PositionInRadar)
            {
                return;
            }

            if (_myTransform != null)
            {
                if (_myTransform.parent.gameObject.name == "EnemyBContainer(Clone)"
                    && EnemiesHelper.EnemyBExistsInPosition(_myTransform.parent.transform, PositionInRadar, InternalSector))
                {
                    return;
                }
                if (_myTransform.parent.gameObject.name != "EnemyBContainer(Clone)"
                    && EnemiesHelper.EnemyExistsInPosition(_myTransform.parent.transform, PositionInRadar, InternalSector, EnemyType))
                {
                    return;
                }

                _myTransform.position = PositionInRadar;
            }
        }
        
        public void SetDangerSprite()
        {
            if (IsDead || InPool || _showingDangerAnimation)
                return;

            StartAnimationDanger();
        }

        /// <summary>
        /// _settingDefaultSprite takes priority: a pending default-sprite reset cancels the danger
        /// clip before it starts.
        /// </summary>
        private void StartAnimationDanger()
        {
            _showingDangerAnimation = true;

            if (_settingDefaultSprite)
            {
                _showingDangerAnimation = false;
                return;
            }

            _lastAlphaSequence.Kill();
            EnemySprite.DOFade(0.5f, 0.1f);
            SpriteAnimator.Play("Beat_Danger");
        }

        /// <summary>
        /// Only non-body enemies in Sector 1 or lower act, and only while no hit is already in
        /// progress. A tail still linked to a head that can be killed does not hit. Otherwise the
        /// shields are hit (unless the player is immortal), the beat flickers, and the outcome is
        /// scheduled.
        /// </summary>
        private IEnumerator CheckKillPlayer()
        {
            if (Sector > 1 || EnemyBTag == "body" || _isFirstKiller ||
                _playerManager.BeingHit || _playerManager.ShieldBeingHit)
            {
                yield break;
            }

            if (EnemyBTag == "tail" && !TailLeftAlone)
            {
                if (HeadSibling == null || HeadSibling.GetComponent<EnemyBehavior>().EnabledToKill)
                    yield break;
            }

            if (!_playerManager.Immortal)
            {
                core.configs.Shields.HitShields();
            }

            _playerManager.BeingHit = true;

            BeatFlickerIn();

            _gameManager.DangerAlertIn();

            ControlImpacts();
            
            if (EnemyBTag == "tail")
            {
                TailLeftAlone = false;
            }
        }

        /// <summary>
        /// Shield integrity is checked now, at the hit; the chosen outcome runs when the flicker
        /// delay ends.
        /// </summary>
        private void ControlImpacts()
        {
            StartCoroutine(Shields.CheckShieldIntegrity() ? BeatAlertFlicker(BeatReachedShield) : 
                               BeatAlertFlicker(PlayerBaseDestroyed));
        }

        /// <summary>
        /// Waits TimeForGameOver seconds, steps the enemy once more, refreshes the shield label,
        /// then runs the chosen outcome.
        /// </summary>
        private IEnumerator BeatAlertFlicker(System.Action flickerEndAction)
        {
            var startTime = Time.time;

            while (Time.time < startTime + TimeForGameOver)
            {
                yield return null;
            }

            MoveTransform();
            UpdateShieldsStatus();
            flickerEndAction();
        }

        private void UpdateShieldsStatus()
        {
            var shieldCounter = Shields.GetShieldStatus();
            // Negative counts show as "0", so the label reads "x0" at the lowest.
            var shieldTagText = shieldCounter > 0 ? shieldCounter.ToString() : "0";
            ObjectReference.ShieldTag.text = "x" + shieldTagText;
            ObjectReference.ShieldText.DOShakePosition(0.15f, new Vector3(10.0f, 2.5f, 0.0f), 7, 0.0f).SetLoops(4);
        }

        /// <summary>
        /// The shield absorbs the hit: the spree ends, the arc of a head is frozen, and the beat
        /// plays its break. A tail that was still in a container schedules that container for
        /// destruction.
        /// </summary>
        private void BeatReachedShield()
        {
            StopSpree();

            DestroyEnemyBOnCenter();

            IsDead = true;

            SpriteAnimator.Play(EnemyType + "_Break_Perfect");

            DisableTooCloseDetection();

            core.EventDispatcher.OnShieldHit();

            _gameManager.ExplodeBombOnReachingCenter();

            KillEnemyPre();

            core.utilities.AchievementsManager.AddShieldDetonations();
        }

        /// <summary>
        /// Runs once per head: movement stops and the arc is redrawn at the head's current place.
        /// </summary>
        private void DestroyEnemyBOnCenter()
        {
            if (EnemyBTag != "head" || _headReachedCenter)
                return;

            _canMove = false;
            _headReachedCenter = true;
            
            ReDrawSpline();
        }

        /// <summary>
        /// Skipped if the enemy is already dead or a shield hit is in progress. Otherwise it marks
        /// itself as the first killer, so CheckKillPlayer cannot fire again, and raises the
        /// game-over events.
        /// </summary>
        private void PlayerBaseDestroyed()
        {
            if(IsDead || _playerManager.ShieldBeingHit)
                return;
            
            StopSpree();
            IsDead = true;
            _isFirstKiller = true;
            core.EventDispatcher.OnGameOverEnemy(gameObject);
            core.EventDispatcher.OnGameOver();
        }

        public void ResetFirstKillerFlag()
        {
            _isFirstKiller = false;
        }

        public bool EnemyIsDead()
        {
            return IsDead;
        }

        /// <summary>
        /// Prepares a reused enemy. It recalculates and disables the collider, kills the running
        /// transform and sprite tweens so they cannot overwrite the reset, reparents the enemy
        /// under the pool, and renames it "Beat". Finally it resets data, then sectors, in that
        /// order so _canMove ends up true.
        /// </summary>
        public void FullReset(Vector3 poolPosition, Transform poolParent, tk2dSpriteCollectionData spriteCollection)
        {
            if (BeatCollider != null)
            {
                ColliderRadius = BeatCollider.bounds.extents;
                BeatCollider.enabled = false;
                CalculateCollider();
            }

            InPool = true;
            ResetFirstKillerFlag();
            EnemyBTag = "";
            HeadIsHit = false;
            AmIFirstEnemy = false;
            _myTransform.DOKill();
            _myTransform.localPosition = poolPosition;
            _myTransform.localRotation = Quaternion.identity;
            _myTransform.SetParent(poolParent);
            SpriteAnimator.Stop();
            SpriteAnimator.Sprite.DOKill();
            SpriteAnimator.Sprite.SetSprite(spriteCollection, "BeatA");
            SpriteAnimator.Sprite.color = Colors.Transparent;
            SpriteAnimator.Sprite.SortingOrder = 0;
            SpriteAnimator.Sprite.enabled = true;
            SpriteAnimator.enabled = true;
            CompassMarkScaling.Sprite.color = Colors.White;
            CompassMarkScaling.Sprite.SortingOrder = 0;
            // NextLapReset looks for this name to tell that a tail has been pooled.
            name = "Beat";

            ResetEnemyData();
            ResetEnemySectors();
        }

        /// <summary>
        /// Only the first enemy can unlock this. The achievement needs DetectTooClose still set
        /// while the enemy is in Sector 1, and a PlayerPrefs flag makes it unlock once. Otherwise
        /// tracking is switched off.
        /// </summary>
        public void CheckTooCloseAchievement()
        {
            if (!AmIFirstEnemy)
            {
                DetectTooClose = false;
                return;
            }
            
            if (DetectTooClose && Sector == 1)
            {
                if (PlayerPrefs.GetInt("TooClose") == 0)
                {
                    core.utilities.AchievementsManager.UnlockAchievement("TooClose");
                    PlayerPrefs.SetInt("TooClose", 1);
                    core.utilities.AchievementsManager.AddNewAchievementCompleted();
                }
                
                DetectTooClose = false;
            }
            else
            {
                DisableTooCloseDetection();
            }
        }
        
        private void DisableTooCloseDetection()
        {
            DetectTooClose = false;
            AmIFirstEnemy = false;
        }

        /// <summary>
        /// Marks the enemy dead and picks the break clip from Score and its history. A D uses the
        /// "Dual" clips, and most branches give the enemy a random spin first. The clip only starts
        /// if nothing else is playing, and AnimationCompleted pools the enemy when it ends.
        /// </summary>
        public void Destroyed()
        {
            IsDead = true;

            string destroyAnimationName;

            if (Score == 5 || Score == 3 || Score == 2 || Score == 1)
            {
                if (EnemyType == "BeatD")
                {
                    destroyAnimationName = EnemyType + "_Break_GoodDual";
                }
                else
                {
                    RotateAnimation();
                
                    if (!WasEnemyBBefore && !WasEnemyDBefore)
                    {
                        destroyAnimationName = EnemyType + "_Break_Good";
                    }
                    else if (WasEnemyDBefore)
                    {
                        destroyAnimationName = "BeatD_Break_GoodLonely";
                    }
                    else
                    {
                        destroyAnimationName = "BeatB_Break_Good";
                    }
                }
            }
            else if (Score == 10 || Score == 8 || Score == 6 || Score == 4)
            {
                if (EnemyType == "BeatD")
                {
                    destroyAnimationName = EnemyType + "_Break_GoodDual";
                }
                else
                {
                    RotateAnimation();
                
                    if (!WasEnemyBBefore && !WasEnemyDBefore)
                    {
                        destroyAnimationName = EnemyType + "_Break_Perfect";
                    }
                    else if (WasEnemyDBefore)
                    {
                        destroyAnimationName = "BeatD_Break_PerfectLonely";
                    }
                    else
                    {
                        destroyAnimationName = "BeatB_Break_Perfect";
                    }
                }
            }
            else if (Score == 99)
            {
                RotateAnimation();

                if (EnemyType == "BeatD")
                {
                    destroyAnimationName = EnemyType + "_Break_SpreeDual";
                }
                else
                {
                    destroyAnimationName = EnemyType + "_Break_Spree";
                }
            }
            else if (Score == 999)
            {
                RotateAnimation();
                
                if (EnemyType == "BeatD")
                {
                    destroyAnimationName = EnemyType + "_Break_SpreeDual";
                }
                else
                {
                    destroyAnimationName = EnemyType + "_Break_Spree";
                }
            }
            else if (Score == 666)
            {
                EnemySprite.DOFade(0.0f, 0.1f);
                
                destroyAnimationName = EnemyType + "_Break_Good";
            }
            else
            {
                if (EnemyType == "BeatD")
                {
                    destroyAnimationName = EnemyType + "_Break_GoodDual";
                }
                else
                {
                    RotateAnimation();
                    destroyAnimationName = EnemyType + "_Break_Good";
                }
            }

            PlayDestroyAnimation(destroyAnimationName);
        }
        
        /// <summary>
        /// Break clips for a D that survives with one life. It does not set IsDead, so
        /// TransformDtoA can still run when the clip ends.
        /// </summary>
        private void DestroyedFirstPartEnemyD()
        {
            StopHitConditions();
            
            if(_attackedDualD)
                return;

            string destroyAnimationName;

            if (Score == 5 || Score == 3 || Score == 2)
            {
                destroyAnimationName = EnemyType + "_Break_Good";
            }
            else if (Score == 10 || Score == 8 || Score == 6)
            {
                destroyAnimationName = EnemyType + "_Break_Perfect";
            }
            else if (Score == 99)
            {
                destroyAnimationName = EnemyType + "_Break_Spree";
            }
            else
            {
                destroyAnimationName = EnemyType + "_Break_Good";
            }

            PlayDestroyAnimation(destroyAnimationName);
        }

        /// <summary>
        /// The random spin is undone by ResetAnimation once the break clip completes.
        /// </summary>
        private void RotateAnimation()
        {
            var rotation = _myTransform.eulerAngles;
            rotation.z = Random.Range(0.0f, 360.0f);
            _myTransform.eulerAngles = rotation;
        }

        private void ResetAnimation()
        {
            var rotation = new Vector3(0.0f, 0.0f, (float)-AngleInRadar);
            _myTransform.localRotation = Quaternion.Euler(rotation);
        }
        
        /// <summary>
        /// Bodies only play clips while they are being sent to the pool. During a dual-D attack the
        /// clip interrupts whatever is playing; otherwise a clip that is already playing is not
        /// replaced.
        /// </summary>
        private void PlayDestroyAnimation(string anim)
        {
            if(EnemyBTag == "body" && !BringToPool)
                return;

            if (_attackedDualD)
            {
                SpriteAnimator.Play(anim);
                return;
            }
            
            if (!SpriteAnimator.Playing)
            {
                SpriteAnimator.Play(anim);
            }
        }

        /// <summary>
        /// BringToPool pools the enemy at once. Idle and disappear clips are ignored, and so are
        /// appear clips while the enemy is alive. Heads never reach the pool from here, because
        /// BringToPool was handled above. Other enemies either turn from D into A when one life
        /// remains or are counted and pooled.
        /// </summary>
        private void AnimationCompleted(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
        {
            if (BringToPool)
            {
                AssignBackToPool();
                return;
            }
            
            if (clip.name.Contains("_Idle") || clip.name.Contains("_Disappear") || (clip.name.Contains("_Appear") && !IsDead))
            {
                return;
            }

            ResetAnimation();

            switch (EnemyBTag)
            {
                case "head":
                    if(!BringToPool)
                        return;
                    break;
                case "tail":
                    core.utilities.AchievementsManager.AddGreenDied();
                    break;
            }
            
            if (EnemyType == "BeatD")
            {
                core.EventDispatcher.OnBeatDKilled(this);
            }

            if (EnemyDLife == 1)
            {
                TransformDtoA();
            }
            else
            {
                ManageDestroyAchievements();
                AssignBackToPool();
            }
        }
        
        /// <summary>
        /// Pools the enemy, then removes it from the detector's colliding list if it is still
        /// listed there.
        /// </summary>
        private void AssignBackToPool()
        {
            _beatsGenerator.AssignBeatBackToPool(this);
            
            if (_beatsDetector.CheckIfBeatStillOnList(this))
            {
                _beatsDetector.UpdateCollidingBeatsList(this);
            }
        }

        private void ManageDestroyAchievements()
        {
            if (EnemyType == "BeatA")
            {
                core.utilities.AchievementsManager.AddBlueDied();
            }
            else if (EnemyType == "BeatD")
            {
                core.utilities.AchievementsManager.AddPinkDied();
            }
        }

        /// <summary>
        /// Only a tail acts here: if it still sits in a container, that container is destroyed 0.25
        /// s later.
        /// </summary>
        private void KillEnemyPre()
        {
            switch (EnemyBTag)
            {
                case "head":
                    break;
                case "tail":
                {
                    if (_myTransform.parent.gameObject.name.Contains("Container"))
                    {
                        var arcHolder = _myTransform.parent.gameObject;
                        StartCoroutine(DestroyOldBHolder(arcHolder));
                    }

                    break;
                }
            }
        }

        private IEnumerator DestroyOldBHolder(Object arcHolder)
        {
            var startTime = Time.time;

            while (Time.time < startTime + 0.25f)
            {
                yield return null;
            }

            Destroy(arcHolder);
        }
        
        /// <summary>
        /// Reads the live bounds again, since the enemy has moved since CalculateCollider.
        /// </summary>
        public Vector3 ReturnColliderCenter()
        {
            ColliderCenter = _enemyCollider2D.bounds.center;
            return ColliderCenter;
        }

        public void UpdateInternalSector()
        {
            InternalSector++;
        }

        /// <summary>
        /// Pools every enemy when the song or game ends, except while the active song is 12.
        /// </summary>
        private void ResetOnSongEnd()
        {
            if(InPool || _nextTheme.ActiveSong == 12)
                return;
            
            _beatsGenerator.AssignBeatBackToPool(this);
        }

        /// <summary>
        /// Steps the enemy and drops its Sector without the gates, danger check or B dragging of
        /// MoveForward.
        /// </summary>
        public void InstantMoveForward()
        {
            MoveTransform();

            Sector--;
        }

        private void AutoplayDebugAction(bool auto)
        {
            AutoPlay = auto;
        }

        private void AutoplayPerfectDebugAction(bool auto)
        {
            AutoPlayPerf = auto;
        }

        private void SwitchColliderArea()
        {
            ColliderArea.SetActive(!ColliderArea.activeSelf);
        }

        /// <summary>
        /// Called on a part of a B container. If index 0 is not a head, or the second-to-last child
        /// is not a "tail" or "tailBehind", the B is torn down. Otherwise every child but the last
        /// is linked to the container, head and tail.
        /// </summary>
        public void SetSiblings()
        {
            var parent = _myTransform.parent;
            var firstChild = parent.GetChild(0).gameObject;

            if (firstChild.GetComponent<EnemyBehavior>().EnemyBTag != "head")
            {
                DeleteFailedEnemyB();
                return;
            }

            var lastChild = parent.GetChild(parent.childCount - 2).gameObject;
            
            var lastChildGameBeat = lastChild.GetComponent<EnemyBehavior>();
            
            if (lastChildGameBeat.EnemyBTag != "tail" && lastChildGameBeat.EnemyBTag != "tailBehind")
            {
                DeleteFailedEnemyB();
                return;
            }

            for (var i = 0; i < parent.childCount - 1; i++)
            {
                var enemy = parent.GetChild(i).GetComponent<EnemyBehavior>();
                enemy.ContainerParent = parent.GetComponent<EnemyContainerBehavior>();
                enemy.HeadSibling = firstChild;
                enemy.TailSibling = lastChild;
            }
        }

        /// <summary>
        /// Pools every child except the last two, stops the head's sparkles, and destroys the
        /// container with whatever remains. This assumes HeadSibling is set.
        /// </summary>
        private void DeleteFailedEnemyB()
        {
            Debug.Log("Failed enemy B");
            
            for (var i = _myTransform.parent.childCount - 3; i >= 0; i--)
            {
                var child = _myTransform.parent.GetChild(i);
                var bodyBeat = child.GetComponent<EnemyBehavior>();
                _beatsGenerator.AssignBeatBackToPool(bodyBeat);
            }

            var head = HeadSibling.GetComponent<EnemyBehavior>();
            _beatsDetector.StopSparkles(head);
            
            Destroy(_myTransform.parent.gameObject);
        }

        /// <summary>
        /// The arc is generated under this enemy's parent, so it becomes part of the B container.
        /// </summary>
        public void DrawSplineEnemyB(List<Vector3> splinePositions)
        {
            _arcGeneration.GenerateArc(splinePositions, _myTransform.parent, false);
            _finalSplinePositions = splinePositions;
        }
        
        /// <summary>
        /// Rebuilds the arc from the current part positions. Bodies marked destroyed are pooled
        /// along the way; the index goes back one step because pooling shifts the next child into
        /// slot i. The scan stops early at the first child without an EnemyBehavior.
        /// </summary>
        public void ReDrawSpline()
        {
            _myTransform.parent.DestroyLastChild();

            var enemyPositions = new List<Vector3>();

            for (var i = 0; i < _myTransform.parent.childCount - 1; i++)
            {
                var beat = _myTransform.parent.GetChild(i).GetComponent<EnemyBehavior>();

                if (beat == null)
                {
                    return;
                }

                if (beat.BodyDestroyed)
                {
                    // Pooling takes the body out of the container: the next child moves to i.
                    _beatsGenerator.AssignBeatBackToPool(beat);
                    i--;
                    continue;
                }

                enemyPositions.Add(beat.transform.position);   
            }

            _finalSplinePositions = enemyPositions;
            
            _arcGeneration.GenerateArc(enemyPositions, _myTransform.parent, true);
        }

        /// <summary>
        /// Plays the miss sound, disables the enemy and swaps in the miss sprite for A, B and D,
        /// then runs the exit handling. ResetMissedBeat or MoveTransform restores the sprite later.
        /// </summary>
        public void SinkEnemy()
        {
            core.utilities.AudioHelper.LaunchTheme("Missed_Note");
            
            EnabledToKill = false;
            SinkedMiss = true;

            switch (EnemyType)
            {
                case "BeatA":
                    EnemySprite.SetSprite(EnemyACollection, EnemyType + "_Miss");
                    break;
                case "BeatB":
                    EnemySprite.SetSprite(EnemyBCollection, EnemyType + "_Miss");
                    break;
                case "BeatD":
                    EnemySprite.SetSprite(EnemyDCollection, EnemyType + "_Miss");
                    break;
            }

            OnExitBeat();
        }

        /// <summary>
        /// Computes the point the next MoveTransform step would land on, without changing any
        /// state. Example: 10 units from the center with a start distance of 10 gives 7.45.
        /// </summary>
        public Vector3 GetArrowPosition()
        {
            var distanceFromCenter = Vector3.Distance(_radarBase.GetCenter(), PositionInRadar) -
                                     (_initialDistanceFromCenter * 0.255f);

            return RadarUtils.PlaceOnRadar(_radarBase.GetCenter(), AngleInRadar, distanceFromCenter);
        }

        /// <summary>
        /// Same rotation as ResetAnimation: the negated radar angle around z.
        /// </summary>
        public Quaternion GetArrowRotation()
        {
            return Quaternion.Euler(new Vector3(0.0f, 0.0f, (float)-AngleInRadar));
        }
    }
}
