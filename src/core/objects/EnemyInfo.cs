/*
 * Holds two enemy positions and a section length that defaults to 1.
 */
using UnityEngine;

namespace core.objects
{
    public class EnemyInfo
    {
        public Vector3 Point;
        public Vector3 EnemyCenter;
        public float SectionLength = 1f;
    }
}
