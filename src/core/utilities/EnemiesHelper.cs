/*
 * Queries and maintains enemy objects. It tests positions against an enemy's center band, scans a
 * parent's children for enemies by time or radar position, filters radar lists and prunes pools.
 * Child scans read EnemyBehavior from every child not skipped by name, so those children must
 * carry one.
 */
using System.Collections.Generic;
using core.objects;
using Enemies;
using UnityEngine;

namespace core.utilities
{
    public static class EnemiesHelper
    {
        /// <summary>
        /// True when |Point.x| lies outside |EnemyCenter.x| ± |SectionLength × sectionPrecission|.
        /// With center x 4, length 2 and precision 0.5 the margin is 1: x = 3 or 5.5 gives true,
        /// and x = 4.5 gives false. Absolute values treat mirrored sides alike.
        /// </summary>
        public static bool CheckDistanceToCenter(EnemyInfo enemyInfo, float sectionPrecission)
        {
            return Mathf.Abs(enemyInfo.Point.x) <= Mathf.Abs(enemyInfo.EnemyCenter.x) -
                   Mathf.Abs(enemyInfo.SectionLength * sectionPrecission)
                   || Mathf.Abs(enemyInfo.Point.x) >= Mathf.Abs(enemyInfo.EnemyCenter.x) +
                   Mathf.Abs(enemyInfo.SectionLength * sectionPrecission);
        }

        public static void DestroyEnemyWithTime(EnemyGeneration generation, Transform parent, float time)
        {
            for (int i = 0; i <= parent.childCount - 1; i++)
            {
                var child = parent.GetChild(i);
                var enemy = child.GetComponent<EnemyBehavior>();

                // The Container test comes first, so for those children the enemy is never read;
                // the time match is exact float equality.
                if (child.name.Contains("Container") || !(enemy.EnemyTime == time))
                {
                    continue;
                }

                generation.AssignBeatBackToPool(enemy);
            }
        }

        /// <summary>
        /// Returns a shallow copy, so the caller can change the list without touching the radar
        /// list; the enemies themselves are shared.
        /// </summary>
        public static List<EnemyBehavior> FindCurrentEnemies(List<EnemyBehavior> beatsInRadar)
        {
            var enemiesInRadar = new List<EnemyBehavior>();

            for (var i = 0; i < beatsInRadar.Count; i++)
            {
                enemiesInRadar.Add(beatsInRadar[i]);
            }

            return enemiesInRadar;
        }

        public static List<EnemyBehavior> FindEnemiesInQuarter(List<EnemyBehavior> beatsInRadar, int quarter)
        {
            var enemiesInRadar = new List<EnemyBehavior>();

            for (var i = 0; i < beatsInRadar.Count; i++)
            {
                if (beatsInRadar[i].Quarter == quarter)
                {
                    enemiesInRadar.Add(beatsInRadar[i]);
                }
            }

            return enemiesInRadar;
        }

        public static bool EnemyExistsInPosition(Transform parent, Vector3 position, int sector, string enemyType)
        {
            for (int i = 0; i <= parent.childCount - 1; i++)
            {
                var child = parent.GetChild(i);
                var enemy = child.GetComponent<EnemyBehavior>();

                // Unity's Vector3 != compares approximately, so positions within a tiny tolerance
                // count as equal.
                if (child.gameObject.name == "EnemyBContainer(Clone)" || child.gameObject.name == "EnemyRContainer(Clone)" ||
                    (enemy.PositionInRadar != position) || (enemy.InternalSector != sector))
                {
                    continue;
                } 

                return true;
            }

            return false;
        }

        public static bool EnemyBExistsInPosition(Transform parent, Vector3 position, int sector)
        {
            // The bound childCount - 2 leaves the last child unchecked, and no child is skipped by
            // name here.
            for (int i = 0; i <= parent.childCount - 2; i++)
            {
                var enemy = parent.GetChild(i).GetComponent<EnemyBehavior>();

                if ((enemy.PositionInRadar != position) || (enemy.InternalSector != sector))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        public static void CleanPoolList(List<EnemyBehavior> pool)
        {
            // Going backwards keeps RemoveAt from shifting entries not yet visited. The == null
            // test also matches destroyed Unity objects, which Unity's operator reports as null.
            for (int i = pool.Count - 1; i > -1; i--)
            {
                if (pool[i] == null)
                {
                    pool.RemoveAt(i);
                }
            }

            pool.TrimExcess();
        }
    }
}
