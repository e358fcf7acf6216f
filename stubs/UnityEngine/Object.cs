// Stand-in for UnityEngine.Object (Unity engine): base of every engine object, with Unity's
// "destroyed is null" equality, Instantiate, Destroy and the Find functions.
using System;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns. A destroyed object compares equal to null.</summary>
    public class Object
    {
        static int s_nextId;
        internal bool m_destroyed;
        readonly int m_id = ++s_nextId;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public override int GetHashCode() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Instantiate ----

        /// <summary>Clones a GameObject hierarchy (or the one holding a component) or copies a ScriptableObject.</summary>
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Cloner.Clone(original, null, false, true, position, rotation);
        }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Instantiate((Object)original, position, rotation);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame (OnDisable then OnDestroy).</summary>
        public static void Destroy(Object obj) {
            if (obj == null) return;
            if (!Engine.s_pendingDestroy.Contains(obj)) Engine.s_pendingDestroy.Add(obj);
        }
        /// <summary>Destroys the object now.</summary>
        public static void DestroyImmediate(Object obj) {
            if (obj == null) return;
            Engine.DestroyNow(obj);
        }
        /// <summary>Keeps the object's root GameObject alive across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            go.transform.root.gameObject.m_dontDestroy = true;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) {
            foreach (Object o in Engine.FindAll(type)) return o;
            return null;
        }
    }
}
