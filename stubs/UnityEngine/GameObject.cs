// Stand-in for UnityEngine.GameObject (Unity engine): a named node holding components, with
// active state that drives Awake/OnEnable/OnDisable of its subtree.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Holds a Transform and components; activation fires the component messages.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_dontDestroy;
        internal bool m_asset;

        /// <summary>
        /// layer and tag are plain fields that take any value here, unlike Unity, whose setters
        /// reject a layer outside 0 to 31 and a tag that is not defined in the project.
        /// </summary>
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset) {
            this.name = name;
            m_asset = asset;
            m_transform = new Transform();
            m_transform.m_go = this;
            m_components.Add(m_transform);
            Engine.s_objects.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy {
            get {
                if (!m_activeSelf || m_destroyed) return false;
                Transform p = m_transform.m_parent;
                return p == null ? !m_asset : p.m_go.activeInHierarchy;
            }
        }

        /// <summary>Activates or deactivates; the subtree whose active state changes gets OnEnable (and a first Awake) or OnDisable.</summary>
        public void SetActive(bool value) {
            if (m_activeSelf == value || m_destroyed) return;
            bool before = activeInHierarchy;
            m_activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after) {
                if (after) Engine.ActivateTree(this);
                else Engine.DeactivateTree(this);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (type == typeof(RectTransform) && !(m_transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                Type t = rc.m_Type0;
                if (t == typeof(RectTransform) ? !(m_transform is RectTransform) : GetComponent(t) == null) AddComponent(t);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) {
                Engine.s_behaviours.Add(mb);
                if (activeInHierarchy) {
                    Engine.AwakeAndEnable(mb);
                }
            }
            return c;
        }

        // Swaps the plain Transform for a RectTransform (same place, parent and children).
        internal void ReplaceTransform(RectTransform rt) {
            Transform old = m_transform;
            rt.m_go = this;
            rt.m_localRotation = old.m_localRotation;
            rt.m_localScale = old.m_localScale;
            rt.m_parent = old.m_parent;
            rt.m_children.AddRange(old.m_children);
            foreach (Transform c in rt.m_children) c.m_parent = rt;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            m_components[m_components.IndexOf(old)] = rt;
            m_transform = rt;
            rt.m_anchoredPosition = new Vector2(old.m_localPosition.x, old.m_localPosition.y);
            rt.m_z = old.m_localPosition.z;
            old.m_children.Clear();
            old.m_parent = null;
            old.m_destroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() {
            List<T> r = new List<T>();
            foreach (Component c in m_components) if (c is T) r.Add((T)(object)c);
            return r.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) {
            List<T> r = new List<T>();
            Collect(this, typeof(T), includeInactive, r, true);
            return r.Count > 0 ? r[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<T> r = new List<T>();
            Collect(this, typeof(T), includeInactive, r, false);
            return r.ToArray();
        }
        public T GetComponentInParent<T>() {
            for (Transform t = m_transform; t != null; t = t.m_parent) {
                if (!t.m_go.activeInHierarchy) continue;
                Component c = t.m_go.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        static bool Collect<T>(GameObject go, Type type, bool includeInactive, List<T> r, bool first) {
            if (!includeInactive && !go.activeInHierarchy) return false;
            foreach (Component c in go.m_components)
                if (type.IsInstanceOfType(c)) { r.Add((T)(object)c); if (first) return true; }
            foreach (Transform ch in go.m_transform.m_children)
                if (Collect(ch.m_go, type, includeInactive, r, first) && first) return true;
            return false;
        }

        /// <summary>Calls methodName (with value if it takes one) on every MonoBehaviour of this object that has it.</summary>
        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value) {
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed) Messages.Call(c, methodName, value);
        }

        // ---- find ----

        /// <summary>Finds an active object by name, or by path "a/b/c" ("/a/b" starts at a root).</summary>
        public static GameObject Find(string name) { return Engine.FindPath(name, false); }

        /// <summary>
        /// A tag that is not defined gives null here, as any other tag that no active object
        /// carries does, unlike Unity, which throws for a tag missing from the project's tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) {
            foreach (GameObject go in Engine.s_objects)
                if (!go.m_destroyed && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }
}
