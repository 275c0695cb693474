/*
 * Tracks two kill flags for a container object and, on each next-lap event, destroys it when it
 * has no children or only one child whose name contains "Spline".
 */
using core;
using UnityEngine;

namespace Enemies
{
    public class EnemyContainerBehavior : MonoBehaviour
    {
        public bool KilledByPrincipalKey;
        public bool KilledBySecondaryKey;
        
        private Transform _myTransform = null;


        #region Start/Stop
        
        private void Start()
        {
            KilledByPrincipalKey = false;
            KilledBySecondaryKey = false;
            _myTransform = GetComponent<Transform>();
            // Unsubscribed in OnDestroy so the static event stops calling CheckEmpty on a
            // destroyed container.
            EventDispatcher.NextLapEvent += CheckEmpty;
        }

        private void OnDestroy()
        {
            EventDispatcher.NextLapEvent -= CheckEmpty;
        }

        #endregion

        /// <summary>
        /// Both flags set makes this and KilledBySecondary return false.
        /// </summary>
        public bool KilledByPrincipal()
            => KilledByPrincipalKey && !KilledBySecondaryKey;

        public bool KilledBySecondary()
            => !KilledByPrincipalKey && KilledBySecondaryKey;


        private void CheckEmpty()
        {
            var childCount = _myTransform.childCount;
            if (childCount > 1)
                return;

            if (childCount == 0)
                Destroy(this.gameObject);

            // Two children, even if one is a spline, keep the container alive.
            if (childCount == 1 && _myTransform.GetChild(0).name.Contains("Spline"))
                Destroy(this.gameObject);
        }
    }
}
