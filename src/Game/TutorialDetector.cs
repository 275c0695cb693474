/*
 * Trigger that raises the tutorial-beat event for each active, enabled `EnemyBehavior` entering
 * it. Any collider without that component is ignored.
 */
using Enemies;

using UnityEngine;

namespace Game
{
    public class TutorialDetector : MonoBehaviour
    {
        private GameManager _gameManager;

        private void Start()
        {
            _gameManager = FindObjectOfType<GameManager>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            EnemyBehavior enemy = other.GetComponent<EnemyBehavior>();

            if (enemy == null || !enemy.isActiveAndEnabled)
            {
                return;
            }
            
            core.EventDispatcher.OnTutorialBeat(enemy);

        }
    }
}
