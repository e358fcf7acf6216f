// Stand-in for UnityEngine.RectTransform (Unity engine): a UI rectangle placed by anchors in its parent.
namespace UnityEngine
{
    /// <summary>
    /// A Transform whose local position follows anchors, anchoredPosition, sizeDelta and pivot inside the
    /// parent's rect. A root has the screen rect (0,0,Screen.width,Screen.height) as parent rect; a
    /// plain Transform parent has an empty one.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_anchoredPosition;
        internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        internal float m_z;

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
        public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_anchoredPosition; } set { m_anchoredPosition = value; } }
        public Vector3 anchoredPosition3D {
            get { return new Vector3(m_anchoredPosition.x, m_anchoredPosition.y, m_z); }
            set { m_anchoredPosition = new Vector2(value.x, value.y); m_z = value.z; }
        }
        public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
        public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

        public Vector2 offsetMin {
            get { return m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
            set {
                Vector2 offset = value - offsetMin;
                m_sizeDelta -= offset;
                m_anchoredPosition += Vector2.Scale(offset, Vector2.one - m_pivot);
            }
        }
        public Vector2 offsetMax {
            get { return m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
            set {
                Vector2 offset = value - offsetMax;
                m_sizeDelta += offset;
                m_anchoredPosition += Vector2.Scale(offset, m_pivot);
            }
        }

        /// <summary>The rectangle in local space: size = parent size * (anchorMax - anchorMin) + sizeDelta, origin at -pivot * size.</summary>
        public Rect rect {
            get {
                Vector2 size = Vector2.Scale(ParentRect.size, m_anchorMax - m_anchorMin) + m_sizeDelta;
                return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
            }
        }

        Rect ParentRect {
            get {
                if (m_parent == null) return new Rect(0f, 0f, Screen.width, Screen.height);
                RectTransform p = m_parent as RectTransform;
                return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        // Where the pivot sits in the parent when anchoredPosition is zero.
        Vector2 AnchorReference {
            get {
                Rect pr = ParentRect;
                float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
                float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
                return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
            }
        }

        /// <summary>Anchor reference point in the parent plus anchoredPosition (z kept apart).</summary>
        public override Vector3 localPosition {
            get { Vector2 r = AnchorReference; return new Vector3(r.x + m_anchoredPosition.x, r.y + m_anchoredPosition.y, m_z); }
            set { Vector2 r = AnchorReference; m_anchoredPosition = new Vector2(value.x - r.x, value.y - r.y); m_z = value.z; }
        }
    }
}
