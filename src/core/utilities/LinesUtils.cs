/*
 * Samples a Bézier curve that uses every input point as a control point. Each sample is evaluated
 * by repeated linear interpolation (De Casteljau), so the output starts at the first input point
 * and ends at the last. The curve passes near, but not through, the inner points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace core.utilities
{
    public static class LinesUtils
    {
        public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness)
        {
            var pointsLength = 0;
            var curvedLength = 0;
            
            smoothness = smoothness < 1.0f ? 1.0f : smoothness;

            pointsLength = arrayToCurve.Length;

            // Sample count is curvedLength + 1 = points × round(smoothness); e.g. 4 points at
            // smoothness 3 gives 11, so 12 samples.
            curvedLength = pointsLength * Mathf.RoundToInt(smoothness) - 1;
            var curvedPoints = new List<Vector3>(curvedLength);


            for (var pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++)
            {
                var pointList = new List<Vector3>(arrayToCurve);
                
                // t runs evenly from 0 to 1, e.g. 0, 1/11, …, 1 for 12 samples.
                var t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);

                for (var j = pointsLength - 1; j > 0; j--)
                {
                    for (var i = 0; i < j; i++)
                    {
                        // Each pass collapses one interpolation level in place; after the last
                        // pass pointList[0] holds the curve point at t.
                        pointList[i] = (1 - t) * pointList[i] + t * pointList[i + 1];
                    }
                }
                curvedPoints.Add(pointList[0]);
            }

            return curvedPoints.ToArray();
        }
    }
}
