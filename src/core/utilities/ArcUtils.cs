/*
 * Samples a Bézier curve whose control points are the given list, and writes point arrays into a
 * LineRenderer. DefineSpline sets the width and then hands the points to DrawSpline, which writes
 * the positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace core.utilities
{
    public static class ArcUtils
    {
        public static Vector3[] DoSplineArcCalcs(List<Vector3> arrayToCurve, float smoothness)
        {
            List<Vector3> pointList;
            int pointsLenght = 0;

            // The number of points to calculate between each mantor
            int newPointsLenght = 0;

            if (smoothness < 1.0f)
            {
                smoothness = 1.0f;
            }

            pointsLenght = arrayToCurve.Count;

            // The result holds round(smoothness) × n samples. With 4 control points and smoothness
            // 2 this is 7, so t runs 0, 1/7 … 1 and yields 8 points, the first and last equal to
            // the end control points. An empty list gives -1 here, which the List constructor
            // rejects with an exception.
            newPointsLenght = Mathf.RoundToInt(smoothness) * pointsLenght - 1;
            var curvedPoints = new List<Vector3>(newPointsLenght);

            float t = 0.0f;

            // The Increment to be calculated later to jump between each mantor
            for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < newPointsLenght + 1; pointInTimeOnCurve++)
            {
                t = Mathf.InverseLerp(0.0f, newPointsLenght, pointInTimeOnCurve);

                // A fresh copy per sample is needed because the blending below overwrites
                // pointList in place (de Casteljau reduction). Without it, the next sample would
                // start from already blended points.
                pointList = new List<Vector3>(arrayToCurve);

                for (int j = pointsLenght - 1; j > 0; j--)
                {
                    for (int i = 0; i < j; i++)
                    {
                        pointList[i] = (1 - t) * pointList[i] + t * pointList[i + 1];
                    }
                }

                curvedPoints.Add(pointList[0]);
            }

            // Returning the main points of the bezier curve
            return curvedPoints.ToArray();
        }

        public static void DefineSpline(LineRenderer lineRenderer, Vector3[] points, float width)
        {
            lineRenderer.startWidth = width;
            lineRenderer.endWidth = width;

            lineRenderer.positionCount = points.Length;

            DrawSpline(lineRenderer, points);
        }

        public static void DrawSpline(LineRenderer lineRenderer, Vector3[] points)
        {
            // An empty array clears the line instead of leaving old positions drawn.
            if (points.Length == 0)
            {
                lineRenderer.positionCount = 0;
                return;
            }

            int index = 0;

            lineRenderer.positionCount = points.Length;

            foreach (var point in points)
            {
                lineRenderer.SetPosition(index, point);
                index++;
            }
        }
    }
}
