// Stand-in for Unity's 2D physics (Box/Circle/Polygon colliders, trigger enter/stay/exit by overlap each fixed step): a headless version for the game's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ColliderDistance2D
    {
        public float distance { get; set; }
        public bool isValid { get; set; }
        public Vector2 pointA { get; set; }
        public Vector2 pointB { get; set; }
        public Vector2 normal { get; set; }
    }

    /// <summary>Kept for the scene setups and the scripts; bodies are not simulated (no gravity, no velocity integration).</summary>
    public sealed class Rigidbody2D : Component
    {
        private Rigidbody2D() { }
    }

    public abstract class Collider2D : Behaviour
    {
        /// <summary>The collider in world space: a circle or a polygon.</summary>
        internal struct Shape
        {
            public bool IsCircle;
            public Vector2 Center;
            public float Radius;
            public Vector2[] Points;
            public Vector2 Min;
            public Vector2 Max;
        }

        protected Collider2D()
        {
            if (_gameObject != null) Physics2D.Register(this);
        }

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>A collider in contact that is disabled, deactivated or destroyed ends its contacts at once (callbacksOnDisable).</summary>
        internal override void EngineDisable() => Physics2D.EndContacts(this);

        public Rigidbody2D attachedRigidbody => _gameObject?.GetComponentInParent<Rigidbody2D>(true);

        internal abstract Shape WorldShape();

        internal static Shape Polygon(Vector2[] points)
        {
            var s = new Shape { Points = points };
            if (points.Length == 0) return s;
            s.Min = points[0];
            s.Max = points[0];
            foreach (Vector2 p in points)
            {
                s.Min = Vector2.Min(s.Min, p);
                s.Max = Vector2.Max(s.Max, p);
            }
            return s;
        }

        internal Vector2[] ToWorld(Vector2[] local)
        {
            Transform t = transform;
            var world = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++) world[i] = t.TransformPoint(local[i] + offset);
            return world;
        }

        public Bounds bounds
        {
            get
            {
                // This stub computes the box even for a disabled collider or an inactive object,
                // whereas Unity gives an empty box in those cases.
                Shape s = WorldShape();
                float z = transform.position.z;
                var b = new Bounds();
                b.SetMinMax(new Vector3(s.Min.x, s.Min.y, z), new Vector3(s.Max.x, s.Max.y, z));
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point) => Geometry.Contains(WorldShape(), point);

        public ColliderDistance2D Distance(Collider2D collider)
        {
            if (!isActiveAndEnabled || !collider.isActiveAndEnabled) return new ColliderDistance2D { isValid = false };
            Shape a = WorldShape(), b = collider.WorldShape();
            float d = Geometry.Distance(a, b, out Vector2 pa, out Vector2 pb);
            Vector2 n = (pb - pa).normalized;
            if (d < 0f) n = -n;
            return new ColliderDistance2D { distance = d, isValid = true, pointA = pa, pointB = pb, normal = n };
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        private BoxCollider2D() { }

        public Vector2 size { get; set; } = Vector2.one;

        internal override Shape WorldShape()
        {
            Vector2 h = size * 0.5f;
            return Polygon(ToWorld(new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }));
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        private CircleCollider2D() { }

        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Transform t = transform;
            Vector2 c = t.TransformPoint(offset);
            Vector3 s = t.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return new Shape { IsCircle = true, Center = c, Radius = r, Min = c - new Vector2(r, r), Max = c + new Vector2(r, r) };
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        private Vector2[] _points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        private PolygonCollider2D() { }

        public Vector2[] points
        {
            get => (Vector2[])_points.Clone();
            set => _points = value == null ? new Vector2[0] : (Vector2[])value.Clone();
        }

        internal override Shape WorldShape() => Polygon(ToWorld(_points));
    }

    public static class Physics2D
    {
        private static readonly List<Collider2D> _colliders = new List<Collider2D>();
        private static Dictionary<long, (Collider2D A, Collider2D B)> _contacts = new Dictionary<long, (Collider2D, Collider2D)>();

        internal static void Reset()
        {
            _colliders.Clear();
            _contacts.Clear();
        }

        internal static void Register(Collider2D c) => _colliders.Add(c);

        private static List<Collider2D> LiveColliders()
        {
            _colliders.RemoveAll(c => c._destroyed);
            var live = new List<Collider2D>();
            foreach (Collider2D c in _colliders)
            {
                if (c.isActiveAndEnabled) live.Add(c);
            }
            return live;
        }

        /// <summary>Enabled colliders on active objects that contain the point.</summary>
        internal static List<Collider2D> CollidersAt(Vector2 point)
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in LiveColliders())
            {
                if (c.OverlapPoint(point)) list.Add(c);
            }
            return list;
        }

        /// <summary>One fixed step: overlapping pairs (one of them a trigger) get enter, stay and exit messages.</summary>
        internal static void Step()
        {
            List<Collider2D> live = LiveColliders();
            var shapes = new Collider2D.Shape[live.Count];
            var bodies = new Rigidbody2D[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                shapes[i] = live[i].WorldShape();
                bodies[i] = live[i].attachedRigidbody;
            }

            var current = new Dictionary<long, (Collider2D A, Collider2D B)>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider2D a = live[i];
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D b = live[j];
                    // Only pairs that include a trigger are tracked, so two solid colliders get no
                    // OnCollisionEnter2D, Stay or Exit messages here, unlike Unity. Unity also
                    // needs a Rigidbody2D on at least one side of a contact and honours the layer
                    // collision matrix. This stub checks neither, so two static triggers still get
                    // trigger messages.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (ReferenceEquals(a._gameObject, b._gameObject)) continue;
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    Collider2D.Shape sa = shapes[i], sb = shapes[j];
                    if (sa.Max.x < sb.Min.x || sb.Max.x < sa.Min.x || sa.Max.y < sb.Min.y || sb.Max.y < sa.Min.y) continue;
                    if (!Geometry.Overlap(sa, sb)) continue;
                    current[Key(a, b)] = (a, b);
                }
            }

            Dictionary<long, (Collider2D A, Collider2D B)> previous = _contacts;
            _contacts = current;
            foreach (KeyValuePair<long, (Collider2D A, Collider2D B)> pair in current)
            {
                string message = previous.ContainsKey(pair.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Send(pair.Value.A, pair.Value.B, message);
            }
            foreach (KeyValuePair<long, (Collider2D A, Collider2D B)> pair in previous)
            {
                if (!current.ContainsKey(pair.Key)) Send(pair.Value.A, pair.Value.B, "OnTriggerExit2D");
            }
        }

        internal static void EndContacts(Collider2D c)
        {
            var ended = new List<(Collider2D A, Collider2D B)>();
            foreach (KeyValuePair<long, (Collider2D A, Collider2D B)> pair in _contacts)
            {
                if (ReferenceEquals(pair.Value.A, c) || ReferenceEquals(pair.Value.B, c)) ended.Add(pair.Value);
            }
            foreach ((Collider2D a, Collider2D b) in ended)
            {
                _contacts.Remove(Key(a, b));
                Send(a, b, "OnTriggerExit2D");
            }
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            int x = a._instanceId, y = b._instanceId;
            if (x > y) (x, y) = (y, x);
            return ((long)x << 32) | (uint)y;
        }

        private static void Send(Collider2D a, Collider2D b, string message)
        {
            // Messages go only to the two colliders' own objects. Unity also sends them to the
            // object that holds the attached Rigidbody2D when that is a parent.
            Runtime.SendToScripts(a._gameObject, message, b);
            Runtime.SendToScripts(b._gameObject, message, a);
        }
    }

    /// <summary>Overlap and distance between world shapes (circles and general polygons).</summary>
    internal static class Geometry
    {
        public static bool Contains(Collider2D.Shape s, Vector2 p)
        {
            if (s.IsCircle) return (p - s.Center).sqrMagnitude <= s.Radius * s.Radius;
            return PointInPolygon(s.Points, p);
        }

        public static bool PointInPolygon(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                Vector2 a = poly[i], b = poly[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        public static bool Overlap(Collider2D.Shape a, Collider2D.Shape b)
        {
            if (a.IsCircle && b.IsCircle)
            {
                float r = a.Radius + b.Radius;
                return (a.Center - b.Center).sqrMagnitude <= r * r;
            }
            if (a.IsCircle) return CirclePolygon(a, b.Points);
            if (b.IsCircle) return CirclePolygon(b, a.Points);
            return PolygonPolygon(a.Points, b.Points);
        }

        private static bool CirclePolygon(Collider2D.Shape c, Vector2[] poly)
        {
            if (poly.Length == 0) return false;
            if (PointInPolygon(poly, c.Center)) return true;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 q = ClosestOnSegment(poly[i], poly[(i + 1) % poly.Length], c.Center);
                if ((q - c.Center).sqrMagnitude <= c.Radius * c.Radius) return true;
            }
            return false;
        }

        private static bool PolygonPolygon(Vector2[] a, Vector2[] b)
        {
            if (a.Length == 0 || b.Length == 0) return false;
            for (int i = 0; i < a.Length; i++)
            {
                Vector2 a1 = a[i], a2 = a[(i + 1) % a.Length];
                for (int j = 0; j < b.Length; j++)
                {
                    if (SegmentsIntersect(a1, a2, b[j], b[(j + 1) % b.Length])) return true;
                }
            }
            return PointInPolygon(b, a[0]) || PointInPolygon(a, b[0]);
        }

        private static float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

        private static bool OnSegment(Vector2 p, Vector2 q, Vector2 r) =>
            Math.Min(p.x, q.x) <= r.x && r.x <= Math.Max(p.x, q.x) && Math.Min(p.y, q.y) <= r.y && r.y <= Math.Max(p.y, q.y);

        private static bool SegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            float d1 = Cross(q1, q2, p1), d2 = Cross(q1, q2, p2), d3 = Cross(p1, p2, q1), d4 = Cross(p1, p2, q2);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            if (d1 == 0 && OnSegment(q1, q2, p1)) return true;
            if (d2 == 0 && OnSegment(q1, q2, p2)) return true;
            if (d3 == 0 && OnSegment(p1, p2, q1)) return true;
            if (d4 == 0 && OnSegment(p1, p2, q2)) return true;
            return false;
        }

        public static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            if (len <= 0f) return a;
            float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
            return a + ab * t;
        }

        // Closest point of a polygon's boundary to p.
        private static Vector2 ClosestOnBoundary(Vector2[] poly, Vector2 p)
        {
            Vector2 best = poly.Length > 0 ? poly[0] : p;
            float bestD = float.MaxValue;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 q = ClosestOnSegment(poly[i], poly[(i + 1) % poly.Length], p);
                float d = (q - p).sqrMagnitude;
                if (d < bestD)
                {
                    bestD = d;
                    best = q;
                }
            }
            return best;
        }

        /// <summary>Gap between the shapes (negative: how deep they overlap), with the nearest points.</summary>
        public static float Distance(Collider2D.Shape a, Collider2D.Shape b, out Vector2 pointA, out Vector2 pointB)
        {
            if (a.IsCircle && b.IsCircle)
            {
                Vector2 d = b.Center - a.Center;
                float m = d.magnitude;
                Vector2 dir = m > 0f ? d / m : Vector2.right;
                pointA = a.Center + dir * a.Radius;
                pointB = b.Center - dir * b.Radius;
                return m - a.Radius - b.Radius;
            }
            if (a.IsCircle || b.IsCircle)
            {
                bool circleFirst = a.IsCircle;
                Collider2D.Shape c = circleFirst ? a : b;
                Vector2[] poly = circleFirst ? b.Points : a.Points;
                Vector2 q = ClosestOnBoundary(poly, c.Center);
                float m = (q - c.Center).magnitude;
                bool inside = PointInPolygon(poly, c.Center);
                Vector2 dir = m > 0f ? (q - c.Center) / m : Vector2.right;
                if (inside) dir = -dir;
                Vector2 onCircle = c.Center + dir * c.Radius;
                float dist = inside ? -(m + c.Radius) : m - c.Radius;
                pointA = circleFirst ? onCircle : q;
                pointB = circleFirst ? q : onCircle;
                return dist;
            }
            return PolygonDistance(a.Points, b.Points, out pointA, out pointB);
        }

        private static float PolygonDistance(Vector2[] a, Vector2[] b, out Vector2 pointA, out Vector2 pointB)
        {
            pointA = a.Length > 0 ? a[0] : Vector2.zero;
            pointB = b.Length > 0 ? b[0] : Vector2.zero;
            if (a.Length == 0 || b.Length == 0) return 0f;
            if (PolygonPolygon(a, b))
            {
                // Overlapping: the deepest vertex of one inside the other.
                float depth = 0f;
                foreach (Vector2 p in a)
                {
                    if (!PointInPolygon(b, p)) continue;
                    Vector2 q = ClosestOnBoundary(b, p);
                    float d = (q - p).magnitude;
                    if (d > depth)
                    {
                        depth = d;
                        pointA = p;
                        pointB = q;
                    }
                }
                foreach (Vector2 p in b)
                {
                    if (!PointInPolygon(a, p)) continue;
                    Vector2 q = ClosestOnBoundary(a, p);
                    float d = (q - p).magnitude;
                    if (d > depth)
                    {
                        depth = d;
                        pointA = q;
                        pointB = p;
                    }
                }
                return -depth;
            }
            float best = float.MaxValue;
            foreach (Vector2 p in a)
            {
                Vector2 q = ClosestOnBoundary(b, p);
                float d = (q - p).magnitude;
                if (d < best)
                {
                    best = d;
                    pointA = p;
                    pointB = q;
                }
            }
            foreach (Vector2 p in b)
            {
                Vector2 q = ClosestOnBoundary(a, p);
                float d = (q - p).magnitude;
                if (d < best)
                {
                    best = d;
                    pointA = q;
                    pointB = p;
                }
            }
            return best;
        }
    }
}
