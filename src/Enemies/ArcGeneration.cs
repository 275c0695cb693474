/*
 * Creates an arc under an enemy: it instantiates the spline prefab, places the detector prefab
 * under it and draws the arc right away.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Enemies
{
    public class ArcGeneration : MonoBehaviour
    {
        public GameObject SplinePrefab;
        public GameObject SplineDetectorPrefab;
        public Vector3 InitPosition;
        public float Smoothness = 3;
        public float Width = .15f;

        public void GenerateArc(List<Vector3> arcPoints, Transform enemyTransform, bool render)
        {
            // The detector is created as the spline's child, so it is the first child CacheInfo
            // expects; DrawArc's broadcast then reaches it.
            GameObject spline = Instantiate(SplinePrefab, InitPosition,
                Quaternion.identity,
                enemyTransform);
            Instantiate(SplineDetectorPrefab, InitPosition,
                Quaternion.identity,
                spline.transform);
            spline.GetComponent<ArcBehavior>().DrawArc(arcPoints, Smoothness, Width, render);
        }
    }
}
