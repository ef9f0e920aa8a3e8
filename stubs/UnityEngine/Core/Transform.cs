// Stands in for UnityEngine.Transform and RectTransform: the hierarchy with local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _local_position = Vector3.zero;
        Quaternion _local_rotation = Quaternion.identity;
        Vector3 _local_scale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => _local_position; set => _local_position = value; }
        public Quaternion localRotation { get => _local_rotation; set => _local_rotation = Unit(value); }
        public Vector3 localScale { get => _local_scale; set => _local_scale = value; }
        public Vector3 localEulerAngles { get => _local_rotation.eulerAngles; set => _local_rotation = Quaternion.Euler(value.x, value.y, value.z); }

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => _children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here; Unity throws a
        /// UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => _children[index];
        /// <summary>
        /// Enumerates a snapshot of the children, so reparenting them inside a foreach still visits
        /// each one; Unity's enumerator reads the live child list by index, so there some are
        /// skipped.
        /// </summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // A transform cannot go under itself or one of its children: the parent is kept.
            for (Transform t = parent; t != null; t = t._parent) if (t == this) return;
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            bool was = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                _local_scale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            }
            Engine.ActivationChanged(gameObject, was);
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        // The engine keeps a unit rotation, whatever the length of the one it is given.
        static Quaternion Unit(Quaternion q)
        {
            float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n == 0 ? Quaternion.identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public void SetAsLastSibling()
        {
            // A root transform keeps its place here; in Unity, roots are reordered among their
            // scene's root objects.
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Add(this);
        }

        public void DetachChildren()
        {
            foreach (Transform child in _children.ToArray()) child.SetParent(null);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t._children.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(_local_position, _local_rotation, _local_scale);
                return _parent == null ? m : _parent.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => _parent == null ? _local_position : _parent.TransformPoint(_local_position);
            set => _local_position = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _local_rotation : _parent.rotation * _local_rotation;
            set => _local_rotation = Unit(_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value);
        }

        public Vector3 lossyScale => _parent == null ? _local_scale : Vector3.Scale(_parent.lossyScale, _local_scale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = _local_position + _local_rotation * Vector3.Scale(_local_scale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(_local_rotation) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - _local_position);
            return new Vector3(Div(local.x, _local_scale.x), Div(local.y, _local_scale.y), Div(local.z, _local_scale.z));
        }

        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
            if (relativeTo == Space.Self) _local_rotation = _local_rotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) _local_rotation = _local_rotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        internal virtual void CopyFrom(Transform other)
        {
            _local_position = other._local_position;
            _local_rotation = other._local_rotation;
            _local_scale = other._local_scale;
            _parent = other._parent;
            if (_parent != null) _parent._children[_parent._children.IndexOf(other)] = this;
            _children.AddRange(other._children);
            foreach (Transform child in _children) child._parent = this;
            other._children.Clear();
            other._parent = null;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        internal RectTransform() { }

        Vector2 ParentSize { get { if (!(_parent is RectTransform p)) return Vector2.zero; Rect r = p.rect; return new Vector2(r.width, r.height); } }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x, h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize;
            if (axis == Axis.Horizontal) sizeDelta.x = size - ps.x * (anchorMax.x - anchorMin.x);
            else sizeDelta.y = size - ps.y * (anchorMax.y - anchorMin.y);
        }
    }
}
