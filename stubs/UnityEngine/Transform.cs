// Stand-in for UnityEngine's Transform and RectTransform (Unity engine, not served by any registry): the parent/child hierarchy and positions composed through parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected internal Transform() { }

        // ---- hierarchy ----

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; }
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent)) return;
            for (Transform p = parent; p != null; p = p.m_Parent)
                if (ReferenceEquals(p, this)) throw new InvalidOperationException("A Transform cannot be its own ancestor.");
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool before = gameObject.activeInHierarchy;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.HierarchyActivityChanged(gameObject, before);
        }

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public int childCount => m_Children.Count;

        public Transform GetChild(int index) => m_Children[index];

        /// <summary>Finds a child (active or not) by name or by path "a/b".</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform ch in t.m_Children)
                    if (ch.gameObject.name == part) { next = ch; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        public void SetSiblingIndex(int index)
        {
            // A transform with no parent keeps its place in this stub, whereas Unity also reorders
            // root objects among the other roots of their scene.
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        // ---- local and world space ----

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        /// <summary>Local point → world point, through this transform and all its parents.</summary>
        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    }

    /// <summary>A UI transform: a rectangle laid out inside its parent's rectangle (a root canvas fills the screen).</summary>
    public class RectTransform : Transform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100, 100);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        private Rect ParentRect()
        {
            if (m_Parent is RectTransform prt) return prt.rect;
            return new Rect(0, 0, Screen.width, Screen.height);
        }

        private bool IsRootCanvas => !(m_Parent is RectTransform) && gameObject != null && gameObject.GetComponent<Canvas>() != null;

        public Rect rect
        {
            get
            {
                if (IsRootCanvas) return new Rect(-Screen.width * m_Pivot.x, -Screen.height * m_Pivot.y, Screen.width, Screen.height);
                Rect pr = ParentRect();
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * pr.width;
                float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * pr.height;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        /// <summary>The anchor reference point in the parent's local space.</summary>
        private Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(pr.x + ax * pr.width, pr.y + ay * pr.height);
        }

        public Vector2 anchoredPosition
        {
            get { Vector2 r = AnchorReference(); return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y); }
            set { Vector2 r = AnchorReference(); m_LocalPosition = new Vector3(value.x + r.x, value.y + r.y, m_LocalPosition.z); }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // Unlike Unity, which logs an error and returns when the array is null or has fewer
            // than four elements, this stub writes the corners without a check and throws on such
            // an array.
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
        }
    }
}
