// Stand-in for Unity's Instantiate machinery (Unity engine internals): copies a GameObject
// hierarchy or a ScriptableObject the way Unity's serialization copy does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies what Unity would serialize: for the game's classes, the public or [SerializeField] fields
    /// of serializable types (not [NonSerialized]); for engine classes, every field not [NonSerialized].
    /// Arrays, List&lt;T&gt; and [Serializable] class objects get new copies; references to objects
    /// inside the copied hierarchy (also delegate targets) point at the clones; other engine objects
    /// (sprites, prefabs, ScriptableObjects) are shared.
    /// </summary>
    static class Cloner
    {
        static readonly Assembly s_engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_deepStruct = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, bool hasPosition, Vector3 position, Quaternion rotation) {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            ScriptableObject so = original as ScriptableObject;
            if (so != null) {
                ScriptableObject copy = (ScriptableObject)New(so.GetType());
                map[so] = copy;
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                Engine.AddScriptable(copy);
                return copy;
            }
            GameObject src = original as GameObject;
            if (src == null) src = ((Component)original).gameObject;
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(src, map, pairs, true);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);

            Transform rt = root.m_transform;
            if (hasPosition) {
                rt.position = position;
                rt.rotation = rotation;
            }
            else if (parent != null) {
                if (worldSpace) { rt.position = src.m_transform.position; rt.rotation = src.m_transform.rotation; }
                rt.SetParent(parent, worldSpace);
            }
            else if (src.m_transform.m_parent != null) {
                rt.position = src.m_transform.position;
                rt.rotation = src.m_transform.rotation;
            }
            root.m_asset = false;
            if (root.activeInHierarchy) Engine.ActivateTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        // Builds the copy's GameObjects and components (no messages: the root stays an asset until done).
        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs, bool root) {
            GameObject go = new GameObject(src.name, root);
            go.layer = src.layer;
            go.tag = src.tag;
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            Transform st = src.m_transform;
            if (st is RectTransform) go.ReplaceTransform(new RectTransform());
            Transform t = go.m_transform;
            map[st] = t;
            t.m_localPosition = st.m_localPosition;
            t.m_localRotation = st.m_localRotation;
            t.m_localScale = st.m_localScale;
            RectTransform sr = st as RectTransform;
            if (sr != null) {
                RectTransform r = (RectTransform)t;
                r.m_anchorMin = sr.m_anchorMin;
                r.m_anchorMax = sr.m_anchorMax;
                r.m_anchoredPosition = sr.m_anchoredPosition;
                r.m_sizeDelta = sr.m_sizeDelta;
                r.m_pivot = sr.m_pivot;
                r.m_z = sr.m_z;
            }
            foreach (Component c in src.m_components) {
                if (c is Transform || c.m_destroyed) continue;
                Component n = (Component)New(c.GetType());
                n.m_go = go;
                go.m_components.Add(n);
                MonoBehaviour mb = n as MonoBehaviour;
                if (mb != null) Engine.s_behaviours.Add(mb);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform ch in st.m_children) {
                GameObject cg = CloneTree(ch.m_go, map, pairs, false);
                cg.m_transform.m_parent = t;
                t.m_children.Add(cg.m_transform);
            }
            return go;
        }

        static object New(Type t) {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map) {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType) {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(ScriptableObject) || t == typeof(Object)) break;
                foreach (FieldInfo f in Fields(t)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
            Behaviour b = src as Behaviour;
            if (b != null) ((Behaviour)dst).m_enabled = b.m_enabled;
        }

        // The fields of t (declared there) that a copy carries over.
        static FieldInfo[] Fields(Type t) {
            FieldInfo[] r;
            if (s_fields.TryGetValue(t, out r)) return r;
            List<FieldInfo> l = new List<FieldInfo>();
            bool engine = t.Assembly == s_engine;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!engine) {
                    if (f.IsInitOnly || !(f.IsPublic || HasAttribute(f, "SerializeField") || HasAttribute(f, "SerializeReference"))) continue;
                    if (!Serializable(f.FieldType) && !HasAttribute(f, "SerializeReference")) continue;
                }
                l.Add(f);
            }
            return s_fields[t] = l.ToArray();
        }

        static bool HasAttribute(FieldInfo f, string name) {
            foreach (object a in f.GetCustomAttributes(true)) {
                string n = a.GetType().Name;
                if (n == name || n == name + "Attribute") return true;
            }
            return false;
        }

        // Unity's rule for the field types it serializes.
        static bool Serializable(Type ft) {
            if (ft.IsArray) return ft.GetArrayRank() == 1 && SerializableElement(ft.GetElementType());
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return SerializableElement(ft.GetGenericArguments()[0]);
            if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft)) return true;
            if (typeof(Delegate).IsAssignableFrom(ft) || ft.IsInterface || ft.IsAbstract || ft.IsPointer || ft.IsGenericParameter) return false;
            if (ft.Assembly == s_engine) return true;
            if (ft.Assembly == typeof(object).Assembly) return false;
            return ft.IsDefined(typeof(SerializableAttribute), false);
        }
        static bool SerializableElement(Type et) {
            if (et.IsArray || (et.IsGenericType && et.GetGenericTypeDefinition() == typeof(List<>))) return false;
            return Serializable(et);
        }

        static object CopyValue(object v, Dictionary<object, object> map) {
            // A null stays null in the copy. Unity's serializer instead gives a null field of a
            // plain [Serializable] class type a new default instance.
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            object m;
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null)) return map.TryGetValue(uo, out m) ? m : v;
            if (t.IsValueType) {
                if (!DeepStruct(t)) return v;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(v, CopyValue(f.GetValue(v), map));
                return v;
            }
            if (map.TryGetValue(v, out m)) return m;
            Delegate d = v as Delegate;
            if (d != null) return CopyDelegate(d, map);
            if (t.IsArray) {
                Array a = (Array)v;
                if (a.Rank != 1) return v;
                Type et = t.GetElementType();
                if (et.IsPrimitive || et.IsEnum || (et.IsValueType && !DeepStruct(et))) { object c = a.Clone(); map[v] = c; return c; }
                Array na = Array.CreateInstance(et, a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                IList l = (IList)v;
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object x in l) nl.Add(CopyValue(x, map));
                return nl;
            }
            if (t.Assembly == typeof(object).Assembly || !(t.Assembly == s_engine || t.IsDefined(typeof(SerializableAttribute), false))) return v;
            object n = New(t);
            // Registering the copy in map makes every later reference to the same object reuse it,
            // so shared references and cycles survive the copy. Unity copies a plain
            // [Serializable] object separately for each field that holds it; only
            // [SerializeReference] keeps the sharing.
            map[v] = n;
            // Nested [Serializable] objects are followed to any depth here. Unity stops
            // serializing nested plain [Serializable] classes after ten levels.
            CopyFields(v, n, map);
            return n;
        }

        // Structs holding references are copied field by field so the references can be remapped.
        static bool DeepStruct(Type t) {
            bool r;
            if (s_deepStruct.TryGetValue(t, out r)) return r;
            s_deepStruct[t] = false;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum) continue;
                if (!ft.IsValueType || DeepStruct(ft)) { r = true; break; }
            }
            return s_deepStruct[t] = r;
        }

        // A listener on an object of the copied hierarchy is moved to that object's clone.
        static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map) {
            Delegate[] list = d.GetInvocationList();
            bool changed = false;
            for (int i = 0; i < list.Length; i++) {
                object target;
                if (list[i].Target is Object && map.TryGetValue(list[i].Target, out target)) {
                    list[i] = Delegate.CreateDelegate(d.GetType(), target, list[i].Method);
                    changed = true;
                }
            }
            return changed ? Delegate.Combine(list) : d;
        }
    }
}
