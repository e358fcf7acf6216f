// Stand-in for UnityEngine.Transform (Unity engine): position, rotation and scale in a parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Local position/rotation/scale relative to the parent; world values compose the chain.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public virtual Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

        public Vector3 position {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Multiplies the scales axis by axis and ignores rotation; Unity reads lossyScale from the
        /// world matrix, so the two differ under a rotated parent with unequal axis scales.
        /// </summary>
        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

        /// <summary>Local point to world point.</summary>
        public Vector3 TransformPoint(Vector3 p) {
            Vector3 v = localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        /// <summary>World point to local point.</summary>
        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 lp = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(m_localRotation) * (lp - localPosition), m_localScale);
        }
        static Vector3 Divide(Vector3 v, Vector3 s) {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        /// <summary>Rotates by euler angles in local space.</summary>
        public void Rotate(Vector3 eulers) { m_localRotation = m_localRotation * Quaternion.Euler(eulers); }

        // ---- hierarchy ----

        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        /// <summary>
        /// An index out of range throws the List's ArgumentOutOfRangeException here; Unity throws a
        /// UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return m_children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>Moves under p as its last child; keeps the world position, rotation and scale if worldPositionStays.</summary>
        public void SetParent(Transform p, bool worldPositionStays) {
            if (ReferenceEquals(p, m_parent)) return;
            for (Transform t = p; t != null; t = t.m_parent) if (ReferenceEquals(t, this)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool before = m_go.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            if (worldPositionStays) {
                rotation = wr;
                m_localScale = p == null ? ws : Divide(ws, p.lossyScale);
                position = wp;
            }
            bool after = m_go.activeInHierarchy;
            if (before != after) {
                if (after) Engine.ActivateTree(m_go);
                else Engine.DeactivateTree(m_go);
            }
        }

        public int GetSiblingIndex() {
            if (m_parent != null) return m_parent.m_children.IndexOf(this);
            int i = 0;
            foreach (GameObject go in Engine.RootObjects) { if (go == m_go) return i; i++; }
            return 0;
        }
        public void SetSiblingIndex(int index) {
            // A root transform keeps its place here because the call returns at once; Unity also
            // reorders root objects among the scene's roots.
            if (m_parent == null) return;
            List<Transform> l = m_parent.m_children;
            l.Remove(this);
            l.Insert(index < 0 ? 0 : index > l.Count ? l.Count : index, this);
        }

        /// <summary>Finds a child by name, or by path "a/b" below this one (inactive ones too).</summary>
        public Transform Find(string n) {
            Transform t = this;
            foreach (string part in n.Split('/')) {
                Transform next = null;
                foreach (Transform c in t.m_children) if (c.m_go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() {
            for (int i = 0; i < m_children.Count; i++) yield return m_children[i];
        }
    }
}
