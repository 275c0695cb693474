// Stand-in for Unity's Transform and RectTransform (hierarchy, local/world position, rotation, scale): a headless version for the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        protected Transform() { }

        // ----- local -----

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = Quaternion.Normalize(value);
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        // ----- world -----

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? Quaternion.Normalize(value) : Quaternion.Normalize(Quaternion.Inverse(_parent.rotation) * value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// This stub multiplies parent and local scale axis by axis and ignores rotation. Unity
        /// derives lossyScale from the full world matrix, so the two differ for a rotated child
        /// under non-uniform parent scale.
        /// </summary>
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 local = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
            Vector3 unrotated = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(SafeDiv(unrotated.x, _localScale.x), SafeDiv(unrotated.y, _localScale.y), SafeDiv(unrotated.z, _localScale.z));
        }

        private static float SafeDiv(float a, float b) => b == 0f ? 0f : a / b;

        // ----- hierarchy -----

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count) throw new UnityException("Transform child out of bounds");
            return _children[index];
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a GameObject a child of itself or of one of its children.");
                return;
            }
            GameObject go = _gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;

            DetachFromParentOrScene();
            _parent = p;
            if (p != null)
            {
                p._children.Add(this);
                if (p._gameObject._scene != go._scene) Runtime.SetSceneOfSubtree(go, p._gameObject._scene);
            }
            else
            {
                go._scene.Roots.Add(go);
            }

            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (p != null)
                {
                    Vector3 ps = p.lossyScale;
                    _localScale = new Vector3(SafeDiv(ws.x, ps.x), SafeDiv(ws.y, ps.y), SafeDiv(ws.z, ps.z));
                }
                else
                {
                    _localScale = ws;
                }
            }

            bool nowActive = go.activeInHierarchy;
            if (!wasActive && nowActive) Runtime.Activate(go);
            else if (wasActive && !nowActive) Runtime.Deactivate(go);
        }

        internal void DetachFromParentOrScene()
        {
            if (_parent != null) _parent._children.Remove(this);
            else _gameObject._scene?.Roots.Remove(_gameObject);
            _parent = null;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (ReferenceEquals(t, parent)) return true;
            }
            return false;
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child._gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        /// <summary>
        /// This stub enumerates a copy of the child list taken when the loop starts, so reparenting
        /// children during the loop does not skip any. Unity walks the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 _sizeDelta = new Vector2(100f, 100f);
        internal Vector2 _pivot = new Vector2(0.5f, 0.5f);

        private RectTransform() { }

        public Vector2 anchorMin
        {
            get => _anchorMin;
            set => SetAnchorsKeepingPosition(value, _anchorMax);
        }

        public Vector2 anchorMax
        {
            get => _anchorMax;
            set => SetAnchorsKeepingPosition(_anchorMin, value);
        }

        private void SetAnchorsKeepingPosition(Vector2 min, Vector2 max)
        {
            Vector2 anchored = anchoredPosition;
            _anchorMin = min;
            _anchorMax = max;
            anchoredPosition = anchored;
        }

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => _sizeDelta = value;
        }

        private Vector2 ParentSize => _parent is RectTransform rt ? rt.rect.size : Vector2.zero;

        // The anchor reference point in the parent's local space.
        private Vector2 AnchorReference()
        {
            if (!(_parent is RectTransform rt)) return Vector2.zero;
            Rect pr = rt.rect;
            Vector2 anchor = new Vector2(
                _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x,
                _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y);
            return new Vector2(pr.x + pr.width * anchor.x, pr.y + pr.height * anchor.y);
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector2(_localPosition.x - reference.x, _localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                _localPosition = new Vector3(value.x + reference.x, value.y + reference.y, _localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                Vector2 size = new Vector2(
                    _sizeDelta.x + ps.x * (_anchorMax.x - _anchorMin.x),
                    _sizeDelta.y + ps.y * (_anchorMax.y - _anchorMin.y));
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                Vector2 anchored = anchoredPosition;
                _sizeDelta += offset;
                anchoredPosition = anchored + Vector2.Scale(offset, _pivot);
            }
        }

    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
