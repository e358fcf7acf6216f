// Stand-in for UnityEngine.Component (Unity engine): something attached to a GameObject.

namespace UnityEngine
{
    /// <summary>Attached to one GameObject; forwards the lookups to it.</summary>
    public class Component : Object
    {
        internal GameObject m_go;

        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go.m_transform; } }
        public override string name {
            get { return ReferenceEquals(m_go, null) ? base.name : m_go.name; }
            set { if (ReferenceEquals(m_go, null)) base.name = value; else m_go.name = value; }
        }

        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }
    }
}
