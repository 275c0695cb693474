/*
 * Tracks whether this trigger currently overlaps a collider on the Metronome layer. When
 * SinkParent is called during that overlap, it sinks the EnemyBehavior on its parent and raises a
 * miss event. A parent tagged "head" also raises a head-miss event with its transform first.
 */
using core;
using Enemies;
using UnityEngine;

namespace Code.Scripts.Enemies
{
    public class MissBehavior : MonoBehaviour
    {
        public bool InMetronome;
        private EnemyBehavior _enemyParent;


        // Use this for initialization
        private void Start()
        {
            _enemyParent = transform.parent.GetComponent<EnemyBehavior>();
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

        public void SinkParent()
        {
            if (!InMetronome) return;
            if (_enemyParent == null || _enemyParent.InPool || _enemyParent.HasToBeUndetected) return;
            if(_enemyParent.EnemyBTag == "head")
            {
                EventDispatcher.OnEnemyHeadMiss(_enemyParent.gameObject.transform);
            }
            // EnabledToKill is cleared before SinkEnemy runs, and the general miss event is raised
            // only after both steps.
            _enemyParent.EnabledToKill = false;
            _enemyParent.SinkEnemy();
            
            EventDispatcher.OnMissedEnemy();
        }
    }
}
