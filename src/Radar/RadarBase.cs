/*
 * Measures the radar from a renderer's bounds in Awake, taking half its width as the radius and
 * its own position as the center; getters return these with fixed offsets.
 */
using UnityEngine;

namespace Radar
{
    public class RadarBase : MonoBehaviour
    {
        public Renderer RadarExactCircle;
        private float _radius;
        private Vector3 _center;

        private void Awake()
        {
            CalculateRadius();
            CalculateCenter();
        }
        
        private void CalculateRadius()
        {
            _radius = RadarExactCircle.bounds.size.x / 2;
        }

        private void CalculateCenter()
        {
            _center = gameObject.transform.position;
        }
        
        /// <summary>
        /// For example, a half width of 5 gives 4.4.
        /// </summary>
        public float GetRadius()
        {
            return _radius - .6f;
        }
        
        public float GetSecondLine()
        {
            return _radius - .255f; 
        }

        public Vector3 GetCenter()
        {
            return _center;
        }
    }
}
