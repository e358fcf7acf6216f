// Stand-in for UnityEngine.Component (Unity engine): something attached to a GameObject.
using System;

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
        public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
        public bool CompareTag(string tag) { return m_go.tag == tag; }

        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_go.GetComponent(type); }
        public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { m_go.SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value) { m_go.SendMessage(methodName, value); }
    }
}
