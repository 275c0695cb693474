/*
 * Keeps the polygon collider on an arc's detector child in step with the arc's reveal and
 * trimming, and passes trigger contacts back to ArcBehavior. SetDetectorCollider receives the
 * arc's points by broadcast and starts with the first three. UpdateColliderMore grows the collider
 * as ArcBehavior reveals points, and UpdateColliderLess shrinks a separate full copy from the
 * front. Entering layer 16 starts the reveal, and leaving layer 17 starts ArcBehavior's fade
 * coroutine.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Enemies
{
    public class ArcDetection : MonoBehaviour
    {
        public bool InFrontDetected;
        public bool InBackDetected;

        private PolygonCollider2D _collider;
        private Vector2[] _initialPoints;
        private List<Vector2> _managablePoints;
        /// <summary>
        /// A full copy of the initial points that only shrinks, kept apart from the growing
        /// _managablePoints list.
        /// </summary>
        private List<Vector2> _managablePointsToDelete;
        private const int FirstNumPoints = 3;

        private GameManager _gameManager;
        private ArcBehavior _arcBehavior;

        private void Start()
        {
            _collider = GetComponent<PolygonCollider2D>();
            _gameManager = FindObjectOfType<GameManager>();
            _arcBehavior = transform.parent.GetComponent<ArcBehavior>();
        }

        /// <summary>
        /// The array must have at least FirstNumPoints entries. The collider is fetched again
        /// because this broadcast arrives right after instantiation, before Start runs.
        /// </summary>
        private void SetDetectorCollider(Vector2[] firstPoints)
        {
            _initialPoints = firstPoints;
            SetPointsToDeleteLater();
            _collider = GetComponent<PolygonCollider2D>();
            _managablePoints = new List<Vector2>();
            for (int i = 0; i < FirstNumPoints; i++)
            {
                _managablePoints.Add(firstPoints[i]);
            }

            _collider.points = _managablePoints.ToArray();
        }

        private void SetPointsToDeleteLater()
        {
            _managablePointsToDelete = new List<Vector2>();
            foreach (Vector2 point in _initialPoints) 
                _managablePointsToDelete.Add(point);
        }

        /// <summary>
        /// pointer is ArcBehavior's reveal index into the initial points.
        /// </summary>
        public void UpdateColliderMore(int pointer)
        {
            _managablePoints.Add(_initialPoints[pointer]);
            _collider.points = _managablePoints.ToArray();
        }

        public void UpdateColliderLess()
        {
            // Stops shrinking once three points remain.
            if (_managablePointsToDelete.Count <= FirstNumPoints) return;

            _managablePointsToDelete.RemoveAt(0);
            List<Vector2> newPoints = SetVector2Points();
            _collider.points = newPoints.ToArray();
        }

        private List<Vector2> SetVector2Points()
        {
            List<Vector2> arcVector2Points = new List<Vector2>();
            for (int i = 0; i < _managablePointsToDelete.Count; i++)
            {
                arcVector2Points.Add(
                    new Vector2(
                        _managablePointsToDelete[i].x,
                        _managablePointsToDelete[i].y
                    )
                );
            }

            return arcVector2Points;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Starts the arc's point-by-point reveal and marks the front as detected.
            if (other.gameObject.layer == 16)
            {
                _arcBehavior.DrawFollowingPoints();
                InFrontDetected = true;
            }

            if (other.gameObject.layer == 17)
            {
                InBackDetected = true;
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.layer == 16)
            {
                InFrontDetected = false;
            }

            if (other.gameObject.layer == 17)
            {
                InBackDetected = false;
                // Leaving layer 17 starts the fade to final opacity on the arc.
                StartCoroutine(_arcBehavior.SetLastAlpha());
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
        }
    }
}
