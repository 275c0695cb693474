/*
 * Draws the spline arc that joins a two-part enemy's head and tail, reveals it point by point, and
 * trims it from the front as the player holds. ArcGeneration calls DrawArc, which builds the line
 * positions, copies them into LineRendererPositions, fits a PolygonCollider2D, passes the points
 * to the ArcDetection child and then empties the visible line. When the detector starts the
 * reveal, DrawVisualPoints adds one stored position per tick and shows the tail at the end. Hold
 * events remove the first point while the arc is in the metronome and the head is dead, and report
 * the arc destroyed once MinPoints is reached. The event handlers are subscribed in Start and
 * removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using core;
using core.utilities;
using DG.Tweening;
using Game;
using Radar;
using UnityEngine;

namespace Enemies
{
    public class ArcBehavior : MonoBehaviour
    {
        /// <summary>
        /// Full set of spline positions read back from the LineRenderer; the reveal, the trimming
        /// methods and the collider rebuild all work from this array.
        /// </summary>
        public Vector3[] LineRendererPositions;
        /// <summary>
        /// Set while a hold is eating the arc; HideBackPoints does nothing while it is true.
        /// </summary>
        public bool BeingDestroyed;
        /// <summary>
        /// Set and cleared by the trigger callbacks for the Metronome layer; the hold handlers act
        /// only while it is true.
        /// </summary>
        public bool InMetronome;

        private static readonly int ShaderColor = Shader.PropertyToID("_Color");

        private GameManager _gameManager;

        /// <summary>
        /// During the reveal this list collects the points drawn so far; when trimming it is
        /// rebuilt from LineRendererPositions.
        /// </summary>
        private List<Vector3> _arcPoints;
        private List<Vector3> _arcPointsInit;

        private LineRenderer _lineRenderer;
        private EnemyBehavior _enemyHead;
        private EnemyBehavior _enemyTail;
        private Renderer _renderer;

        /// <summary>
        /// A trim that leaves this many points or fewer reports the arc destroyed instead of
        /// redrawing it.
        /// </summary>
        private const int MinPoints = 6;
        private InputManager _inputManager;
        private MetronomeDetector _metronomeDetector;
        private EnemyContainerBehavior _containerBehavior;
        /// <summary>
        /// Index of the next stored position to reveal; _lastCounterPoints stops the same index
        /// from being drawn twice.
        /// </summary>
        private int _counterPoints;

        private int _lastCounterPoints = -1;
        private ArcDetection _detectorChild;
        private bool _finishedArc;
        private bool _showedTail;

        private void Start()
        {
            CacheInfo();
            // The lists may not exist yet, and ClearInfo's null-conditional calls allow for that.
            ClearInfo();

            EventDispatcher.AttackHoldEvent += DestroyArcEnemyB;
            EventDispatcher.AttackDoubleHoldEvent += DestroyArcEnemyBDual;
            EventDispatcher.EnemyBTailDestroyedEvent += DestroyEntireArc;
            EventDispatcher.EnemyBHeadMissEvent += MissedEnemyHead;
            EventDispatcher.EnemyBReleaseEvent += ReleasedEnemyB;
            EventDispatcher.EnemyDoubleReleaseEvent += ReleasedEnemyBDouble;
            EventDispatcher.ShieldHitEvent += ReleaseEnemyBByBomb;
            EventDispatcher.ShowAllEnemiesEvent += RevealArc;
            EventDispatcher.GenericBombEvent += HideArc;
            EventDispatcher.CenterBombEvent += HideArcCenter;
        }

        private void OnDestroy()
        {
            EventDispatcher.AttackHoldEvent -= DestroyArcEnemyB;
            EventDispatcher.AttackDoubleHoldEvent -= DestroyArcEnemyBDual;
            EventDispatcher.EnemyBTailDestroyedEvent -= DestroyEntireArc;
            EventDispatcher.EnemyBHeadMissEvent -= MissedEnemyHead;
            EventDispatcher.EnemyBReleaseEvent -= ReleasedEnemyB;
            EventDispatcher.EnemyDoubleReleaseEvent -= ReleasedEnemyBDouble;
            EventDispatcher.ShieldHitEvent -= ReleaseEnemyBByBomb;
            EventDispatcher.ShowAllEnemiesEvent -= RevealArc;
            EventDispatcher.GenericBombEvent -= HideArc;
            EventDispatcher.CenterBombEvent -= HideArcCenter;
        }

        /// <summary>
        /// Depends on the hierarchy: the head is the parent's first child, the tail is its
        /// second-to-last child, and the ArcDetection is this object's first child.
        /// </summary>
        private void CacheInfo()
        {
            _gameManager = FindObjectOfType<GameManager>();
            _inputManager = FindObjectOfType<InputManager>();
            _metronomeDetector = Finder.FindMetronomeDetector();
            _renderer = GetComponent<Renderer>();
            Transform t = transform.parent;
            _enemyHead = t.GetChild(0).GetComponent<EnemyBehavior>();
            _enemyTail = t.GetChild(t.childCount - 2).GetComponent<EnemyBehavior>();
            _containerBehavior = t.GetComponent<EnemyContainerBehavior>();
            _counterPoints = 0;
            _lastCounterPoints = -1;
            _showedTail = false;
            _detectorChild = transform.GetChild(0).GetComponent<ArcDetection>();
        }

        private void ClearInfo()
        {
            _arcPoints?.Clear();
            _arcPointsInit?.Clear();
        }

        private void RevealArc()
        {
            _renderer = GetComponent<Renderer>();
            _renderer.material.DOFade(.6f, .5f);
        }

        /// <summary>
        /// Each hold event removes one point from the front. It only acts while the arc overlaps
        /// the metronome's collider and the head is dead.
        /// </summary>
        private void DestroyArcEnemyB()
        {
            if (!InMetronome || !HeadIsDead())
                return;

            // Setting this first keeps HideBackPoints from trimming at the same time as the hold.
            BeingDestroyed = true;
            _metronomeDetector.ShowSparkles(_enemyHead);
            DeletePoints();
        }

        /// <summary>
        /// Like DestroyArcEnemyB, but it also requires the container to report a kill by the
        /// secondary input. The container is read again from the parent first.
        /// </summary>
        private void DestroyArcEnemyBDual()
        {
            if (!InMetronome || !HeadIsDead()) return;
            _containerBehavior = transform.parent.GetComponent<EnemyContainerBehavior>();
            if (!_containerBehavior.KilledBySecondary()) return;

            BeingDestroyed = true;
            _metronomeDetector.ShowSparklesDual(_enemyHead);
            DeletePoints();
        }


        /// <summary>
        /// Raised for any tail; any arc whose head is dead destroys its own GameObject.
        /// </summary>
        private void DestroyEntireArc()
        {
            if (HeadIsDead())
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// When the hold is released with the head dead and the tail alive after a principal kill,
        /// it ends the destruction, stops the sparkles, announces the mid-arc release and dims the
        /// material to alpha .25.
        /// </summary>
        private void ReleasedEnemyB()
        {
            if (!HeadIsDead() || TailIsDead()) return;
            if (!_containerBehavior.KilledByPrincipal()) return;

            BeingDestroyed = false;
            _metronomeDetector.StopSparkles(_enemyHead);
            EventDispatcher.OnEnemyBReleaseOnMid();
            _renderer.material.SetColor(ShaderColor, new Color(255f, 255f, 255f, .25f));
        }

        private void ReleasedEnemyBDouble()
        {
            if (!HeadIsDead() || TailIsDead()) return;
            if (!_containerBehavior.KilledBySecondary()) return;

            BeingDestroyed = false;
            _metronomeDetector.StopSparkles(_enemyHead);
            EventDispatcher.OnEnemyBReleaseOnMidDouble();
            _renderer.material.SetColor(ShaderColor, new Color(255f, 255f, 255f, .25f));
        }

        /// <summary>
        /// Ignored while the tail is in sector 3; otherwise hides the arc and resets the metronome
        /// and destruction flags.
        /// </summary>
        private void ReleaseEnemyBByBomb()
        {
            if (TailIsInOuterCircle()) return;

            HideArc();
            InMetronome = false;
            BeingDestroyed = false;
            _metronomeDetector.StopSparkles(_enemyHead);
        }

        /// <summary>
        /// The cached head must still carry the tag "head" for either check to pass.
        /// </summary>
        private bool HeadIsDead()
        {
            return _enemyHead.EnemyBTag == "head" && _enemyHead.IsDead;
        }

        private bool HeadIsHit()
        {
            return _enemyHead.EnemyBTag == "head" && _enemyHead.HeadIsHit;
        }

        /// <summary>
        /// Looks up the tail again on every call and returns false when that child has no
        /// EnemyBehavior.
        /// </summary>
        private bool TailIsDead()
        {
            Transform t = transform.parent;
            _enemyTail = t.GetChild(t.childCount - 2).GetComponent<EnemyBehavior>();
            return _enemyTail != null && _enemyTail.EnemyBTag == "tail" && _enemyTail.IsDead;
        }

        /// <summary>
        /// Returns false when the parent has fewer than two children, so no tail exists.
        /// </summary>
        private bool TailIsInOuterCircle()
        {
            Transform t = transform.parent;
            if (t.childCount < 2) return false;
            _enemyTail = t.GetChild(t.childCount - 2).GetComponent<EnemyBehavior>();
            return _enemyTail != null && _enemyTail.Sector == 3;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.layer != (int)Layers.Metronome) return;
            InMetronome = true;
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.layer != (int)Layers.Metronome) return;
            InMetronome = false;
        }

        /// <summary>
        /// Example: with 10 positions, one removal leaves 9, so the arc is redrawn; with 7, the
        /// removal leaves 6, OnArcDestroyed is raised and LineRendererPositions stays as it was.
        /// </summary>
        private void DeletePoints()
        {
            _arcPoints = LineRendererPositions.ToList();
            _arcPoints.RemoveAt(0);
            if (_arcPoints.Count <= MinPoints)
            {
                EventDispatcher.OnArcDestroyed(transform);
                return;
            }

            UpdateArc();
        }

        private void UpdateArc()
        {
            EventDispatcher.OnArcBeingDestroyed();
            // The array must be updated before RecalculateCollider, because the collider is built
            // from it.
            LineRendererPositions = _arcPoints.ToArray();
            RecalculateCollider();
            ArcUtils.DrawSpline(_lineRenderer, _arcPoints.ToArray());
        }

        /// <summary>
        /// Called by ArcDetection; it starts a DrawVisualPoints tick every 0.01 s, or cancels the
        /// ticks if the head is gone.
        /// </summary>
        public void DrawFollowingPoints()
        {
            if (_enemyHead == null)
            {
                CancelInvoke("DrawVisualPoints");
                return;
            }

            InvokeRepeating("DrawVisualPoints", 0f, 0.01f);
        }

        /// <summary>
        /// Each tick adds the next stored position and redraws the spline. From index 3 onward it
        /// also extends the detector's collider, because SetDetectorCollider already set the first
        /// three points. Example: with 20 positions, ticks 0–19 draw, and the next tick shows the
        /// tail and clears the lists, while the drawn line stays on screen.
        /// </summary>
        private void DrawVisualPoints()
        {
            if (_lastCounterPoints == _counterPoints ||
                _counterPoints >= LineRendererPositions.Length)
            {
                if (_counterPoints >= LineRendererPositions.Length)
                {
                    if (!_showedTail) ShowTail();
                    ClearInfo();
                }

                return;
            }

            _lastCounterPoints = _counterPoints;
            _arcPoints.Add(LineRendererPositions[_counterPoints]);
            ArcUtils.DrawSpline(_lineRenderer, _arcPoints.ToArray());
            if (_counterPoints >= 3)
            {
                _detectorChild.UpdateColliderMore(_counterPoints);
            }

            _counterPoints++;
        }

        private void ShowTail()
        {
            // Set before the lookup so the tail is tried once per reveal even when it can't be
            // found; the repeating invoke is cancelled only if a tail is shown.
            _showedTail = true;
            if (_enemyTail == null)
            {
                Transform t = transform.parent;
                if (t.childCount >= 2)
                    _enemyTail = t.GetChild(t.childCount - 2).GetComponent<EnemyBehavior>();
                else
                    return;
            }

            _enemyTail.ShowItself();
            CancelInvoke("DrawVisualPoints");
        }

        /// <summary>
        /// Removes the first point of a live arc and shrinks the detector's collider to match; it
        /// does nothing if the array is empty.
        /// </summary>
        public void HideBackPoints()
        {
            if (BeingDestroyed) return;
            _arcPoints = LineRendererPositions.ToList();
            if (_arcPoints.Count < 1) return;

            _arcPoints.RemoveAt(0);
            LineRendererPositions = _arcPoints.ToArray();
            RecalculateCollider();
            ArcUtils.DrawSpline(_lineRenderer, _arcPoints.ToArray());
            _detectorChild.UpdateColliderLess();
        }

        /// <summary>
        /// Skipped for heads flagged HasToBeUndetected. On the first frame it starts one fade to
        /// EnemyFinalOpacity over EnemyBTransitionTime, then yields frames until
        /// EnemyTransitionTime has passed and clears _showedTail so the tail can be shown again.
        /// </summary>
        public IEnumerator SetLastAlpha()
        {
            if (_enemyHead.HasToBeUndetected)
                yield break;

            _renderer = GetComponent<Renderer>();
            float startTime = Time.time;
            bool startedFade = true;

            while (Time.time < startTime + _gameManager.EnemyTransitionTime)
            {
                if (startedFade)
                {
                    _renderer.material.DOFade(_gameManager.EnemyFinalOpacity, _gameManager.EnemyBTransitionTime);
                }

                startedFade = false;
                yield return null;
            }

            _showedTail = false;
        }

        /// <summary>
        /// The order matters: the LineRenderer must be fetched before DefineSpline, its positions
        /// must be read after the spline exists, and the colliders are built from those positions.
        /// Both lists point to the caller's mypoints list, so EmptyPoints clears that list as well.
        /// </summary>
        public void DrawArc
            (List<Vector3> mypoints, float smoothness, float width, bool rendering)
        {
            _arcPointsInit = mypoints;
            _arcPoints = _arcPointsInit;
            SetLineRenderer(rendering);
            ArcUtils.DefineSpline(_lineRenderer, ArcUtils.DoSplineArcCalcs(mypoints, smoothness), width);
            SetAuxiliarPoints();
            AddColliderToArc();
            EmptyPoints();
        }

        private void SetLineRenderer(bool rendering)
        {
            _lineRenderer = GetComponent<LineRenderer>();
            _lineRenderer.enabled = rendering;
        }

        private void SetAuxiliarPoints()
        {
            LineRendererPositions = new Vector3[_lineRenderer.positionCount];
            _lineRenderer.GetPositions(LineRendererPositions);
        }

        private void EmptyPoints()
        {
            // Emptying and redrawing leaves the line blank until DrawVisualPoints reveals it.
            _arcPoints.RemoveRange(0, _arcPoints.Count);
            ArcUtils.DrawSpline(_lineRenderer, _arcPoints.ToArray());
        }

        private void AddColliderToArc()
        {
            List<Vector2> points = SetVector2Points();
            // BroadcastMessage hands the same points to SetDetectorCollider on the ArcDetection
            // child.
            gameObject.AddComponent<PolygonCollider2D>().points = points.ToArray();
            BroadcastMessage("SetDetectorCollider", points.ToArray());
        }

        private void RecalculateCollider()
        {
            List<Vector2> points = SetVector2Points();
            GetComponent<PolygonCollider2D>().points = points.ToArray();
        }

        /// <summary>
        /// Drops each position's z so the points can be used as 2D collider vertices.
        /// </summary>
        private List<Vector2> SetVector2Points()
        {
            List<Vector3> arcVector3Points = LineRendererPositions.ToList();
            List<Vector2> arcVector2Points = new List<Vector2>();
            for (int i = 0; i < arcVector3Points.Count; i++)
            {
                arcVector2Points.Add(
                    new Vector2(
                        arcVector3Points[i].x,
                        arcVector3Points[i].y
                    )
                );
            }

            return arcVector2Points;
        }

        /// <summary>
        /// Reacts only when the missed head lies under this arc's parent.
        /// </summary>
        private void MissedEnemyHead(Transform enemyHead)
        {
            Transform t = transform.parent;
            if (!enemyHead.IsChildOf(t)) return;
            _renderer.material.SetColor(ShaderColor, new Color(255f, 255f, 255f, .25f));
        }

        private void ShowArc()
        {
        }

        private void HideArc()
        {
            _renderer.material.SetColor(ShaderColor, new Color(255f, 255f, 255f, 0f));
        }

        /// <summary>
        /// Hides the arc on a center bomb only once its tail is dead.
        /// </summary>
        private void HideArcCenter()
        {
            if (!TailIsDead()) return;
            HideArc();
        }
    }
}
