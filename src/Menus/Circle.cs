/*
 * Draws a closed red ellipse outline with the attached LineRenderer once at Start, in local space
 * and on sorting order 10.
 */
using UnityEngine;

namespace Menus
{
    public class Circle : MonoBehaviour
    {
        public int Segments;
        public float XRadius;
        public float YRadius;

        private LineRenderer _line;

        private void Start()
        {
            _line = gameObject.GetComponent<LineRenderer>();
            _line.SetVertexCount(Segments + 1);
            _line.useWorldSpace = false;
            _line.sortingOrder = 10;
            _line.material = new Material(Shader.Find("Sprites/Default"));
            _line.material.color = Color.red;

            CreatePoints();
        }

        private void CreatePoints()
        {
            float x;
            float y;
            float z = 0f;

            // Points start at 20 degrees and step by 360/Segments. x uses sine and y uses cosine,
            // so Segments = 4 gives 20, 110, 200, 290 and 380 degrees, and the last point lands on
            // the first to close the ring.
            float angle = 20f;

            for (int i = 0; i < (Segments + 1); i++)
            {
                x = Mathf.Sin(Mathf.Deg2Rad * angle) * XRadius;
                y = Mathf.Cos(Mathf.Deg2Rad * angle) * YRadius;

                _line.SetPosition(i, new Vector3(x, y, z));

                angle += (360f / Segments);
            }
        }
    }
}
