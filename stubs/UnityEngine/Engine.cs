// Stand-in for the Unity player loop (Unity engine internals): the host steps frames through
// Engine.Step; also message sending, activation, destruction, coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in API: the player loop. Each Step runs one frame in Unity's order: scene loads, Start,
    /// Update, Invoke timers and coroutines, LateUpdate, end-of-frame coroutines, pending destroys,
    /// then willRenderCanvases.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeTimer> s_invokes = new List<InvokeTimer>();
        static bool s_inEndOfFrame;

        class InvokeTimer { public MonoBehaviour owner; public string method; public float time; public int frame; }

        /// <summary>Raised at the end of each frame; UI graphics rebuild their meshes on it.</summary>
        public static event Action willRenderCanvases;

        /// <summary>The last exception thrown by a script message, coroutine or Invoke (each is logged and the frame goes on, as Unity).</summary>
        public static Exception lastException;

        /// <summary>Scene roots in creation order, DontDestroyOnLoad ones included (prefabs excluded).</summary>
        public static IEnumerable<GameObject> RootObjects {
            get {
                List<GameObject> r = new List<GameObject>();
                foreach (GameObject go in s_objects)
                    if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_asset) r.Add(go);
                return r;
            }
        }

        /// <summary>Like GameObject.Find, inactive objects included.</summary>
        public static GameObject Find(string path) { return FindPath(path, true); }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt) {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            Input.BeginFrame();
            SceneManager.ProcessLoads();

            // Step sends Start, Update and LateUpdate but no FixedUpdate or OnGUI. Unity's player
            // loop also sends those two to active, enabled behaviours, FixedUpdate zero or more
            // times per frame.
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && !mb.m_started && mb.m_awoken && mb.m_enabled && mb.m_go.activeInHierarchy) {
                    mb.m_started = true;
                    Messages.Send(mb, "Start");
                }
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_started && mb.m_enabled && mb.m_go.activeInHierarchy) Messages.Send(mb, "Update");

            RunInvokes();
            foreach (Coroutine c in s_coroutines.ToArray())
                if (!c.m_done && c.m_endOfFrame < 0 && Ready(c)) Advance(c);

            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_started && mb.m_enabled && mb.m_go.activeInHierarchy) Messages.Send(mb, "LateUpdate");

            s_inEndOfFrame = true;
            foreach (Coroutine c in s_coroutines.ToArray())
                if (!c.m_done && c.m_endOfFrame >= 0 && c.m_endOfFrame <= Time.frameCount) Advance(c);
            s_inEndOfFrame = false;

            // Here pending destroys and willRenderCanvases both run after the WaitForEndOfFrame
            // coroutines. In Unity both come before those coroutines: Destroy takes effect before
            // rendering, willRenderCanvases fires just before canvases render, and
            // WaitForEndOfFrame resumes only after all cameras and GUI have rendered.
            while (s_pendingDestroy.Count > 0) {
                Object[] list = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            s_objects.RemoveAll(g => g.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);

            if (willRenderCanvases != null) willRenderCanvases();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active and enabled MonoBehaviour.</summary>
        public static void SetApplicationPause(bool paused) {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_enabled && mb.m_go.activeInHierarchy) Messages.Call(mb, "OnApplicationPause", paused);
        }

        /// <summary>Destroys every object (OnDisable/OnDestroy sent), drops pending loads, coroutines and timers, and resets Time and Input.</summary>
        public static void Reset() {
            // Objects that OnDisable/OnDestroy make during the teardown (a lazy singleton asked for
            // again) go too, else they would live on unregistered.
            for (int pass = 0; pass < 8 && s_objects.Exists(g => !g.m_destroyed && g.m_transform.m_parent == null); pass++)
                foreach (GameObject go in s_objects.ToArray())
                    if (!go.m_destroyed && go.m_transform.m_parent == null) DestroyNow(go);
            foreach (ScriptableObject so in s_scriptables.ToArray()) DestroyNow(so);
            s_objects.Clear();
            s_behaviours.Clear();
            s_scriptables.Clear();
            s_pendingDestroy.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            SceneManager.ResetLoads();
            Time.frameCount = 0;
            Time.deltaTime = 0f;
            Time.time = 0f;
            Input.Reset();
            Application.quitRequested = false;
            lastException = null;
        }

        internal static void Report(Exception e) {
            lastException = e;
            Debug.LogException(e);
        }

        // ---- activation ----

        internal static void AwakeAndEnable(MonoBehaviour mb) {
            if (!mb.m_awoken) {
                mb.m_awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_enableSent && !mb.m_destroyed && mb.m_go.activeInHierarchy) {
                mb.m_enableSent = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb) {
            if (!mb.m_enableSent) return;
            mb.m_enableSent = false;
            Messages.Send(mb, "OnDisable");
        }

        // go has just become active in the hierarchy: Awake/OnEnable down its active subtree.
        internal static void ActivateTree(GameObject go) {
            foreach (Component c in go.m_components.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed && go.activeInHierarchy) AwakeAndEnable(mb);
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray())
                if (ch.m_go.m_activeSelf && go.activeInHierarchy && ch.m_parent == go.m_transform) ActivateTree(ch.m_go);
        }

        // go has just become inactive in the hierarchy: OnDisable down the subtree; its coroutines stop.
        internal static void DeactivateTree(GameObject go) {
            foreach (Component c in go.m_components.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null) continue;
                StopAllCoroutines(mb);
                Disable(mb);
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray())
                if (ch.m_go.m_activeSelf) DeactivateTree(ch.m_go);
        }

        // ---- destruction ----

        internal static void DestroyNow(Object o) {
            if (o.m_destroyed) return;
            GameObject go = o as GameObject;
            if (go != null) {
                DeactivateTree(go);
                SendDestroy(go);
                MarkDestroyed(go);
                if (go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
                go.m_transform.m_parent = null;
                return;
            }
            Component c = o as Component;
            if (c != null) {
                if (c is Transform) { Debug.LogError("Destroying the Transform of " + c.name + " is not allowed"); return; }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) {
                    StopAllCoroutines(mb);
                    Disable(mb);
                    if (mb.m_awoken) Messages.Send(mb, "OnDestroy");
                }
                c.m_go.m_components.Remove(c);
                c.m_destroyed = true;
                return;
            }
            ScriptableObject so = o as ScriptableObject;
            if (so != null) {
                if (so.m_enableSent) { so.m_enableSent = false; Messages.Send(so, "OnDisable"); }
                Messages.Send(so, "OnDestroy");
                s_scriptables.Remove(so);
            }
            o.m_destroyed = true;
        }

        static void SendDestroy(GameObject go) {
            foreach (Component c in go.m_components.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_destroyed && mb.m_awoken) {
                    StopAllCoroutines(mb);
                    Messages.Send(mb, "OnDestroy");
                }
            }
            foreach (Transform ch in go.m_transform.m_children.ToArray()) SendDestroy(ch.m_go);
        }

        static void MarkDestroyed(GameObject go) {
            foreach (Component c in go.m_components) {
                c.m_destroyed = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) StopAllCoroutines(mb);
            }
            go.m_destroyed = true;
            foreach (Transform ch in go.m_transform.m_children) MarkDestroyed(ch.m_go);
        }

        // ---- scriptable objects ----

        internal static void AddScriptable(ScriptableObject so) {
            s_scriptables.Add(so);
            Messages.Send(so, "Awake");
            so.m_enableSent = true;
            Messages.Send(so, "OnEnable");
        }

        // ---- find ----

        internal static IEnumerable<Object> FindAll(Type type) {
            foreach (GameObject go in s_objects.ToArray()) {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components.ToArray())
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
            foreach (ScriptableObject so in s_scriptables.ToArray())
                if (!so.m_destroyed && type.IsInstanceOfType(so)) yield return so;
        }

        internal static GameObject FindPath(string path, bool includeInactive) {
            bool fromRoot = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in s_objects) {
                if (go.m_destroyed || go.m_asset || (!includeInactive && !go.activeInHierarchy)) continue;
                Transform t = go.m_transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.m_go.name == parts[i]) { t = t.m_parent; i--; }
                if (i < 0 && (!fromRoot || t == null) && !IsAsset(go)) return go;
            }
            return null;
        }

        internal static bool IsAsset(GameObject go) { return go.m_transform.root.m_go.m_asset; }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            if (!owner.m_go.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_owner = owner;
            c.m_routine = routine;
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        static bool Ready(Coroutine c) {
            if (c.m_waitCoroutine != null) return c.m_waitCoroutine.m_done;
            if (c.m_waitOperation != null) return c.m_waitOperation.isDone;
            return Time.frameCount >= c.m_waitFrame && Time.time >= c.m_waitTime;
        }

        // Runs the coroutine to its next yield and records what it waits for.
        static void Advance(Coroutine c) {
            c.m_waitCoroutine = null;
            c.m_waitOperation = null;
            c.m_endOfFrame = -1;
            c.m_waitTime = float.MinValue;
            c.m_waitFrame = Time.frameCount + 1;
            bool more;
            try { more = c.m_routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (c.m_done) return;
            if (!more) { Finish(c); return; }
            object y = c.m_routine.Current;
            if (y is WaitForSeconds) c.m_waitTime = Time.time + ((WaitForSeconds)y).m_Seconds;
            else if (y is WaitForEndOfFrame) c.m_endOfFrame = s_inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            else if (y is Coroutine) {
                Coroutine inner = (Coroutine)y;
                if (!inner.m_done) { c.m_waitCoroutine = inner; inner.m_waiters.Add(c); }
            }
            else if (y is AsyncOperation) c.m_waitOperation = (AsyncOperation)y;
            else if (y is IEnumerator) {
                Coroutine inner = StartCoroutine(c.m_owner, (IEnumerator)y);
                if (inner != null && !inner.m_done) { c.m_waitCoroutine = inner; inner.m_waiters.Add(c); }
            }
        }

        // A finished coroutine resumes at once the coroutines waiting for it.
        static void Finish(Coroutine c) {
            c.m_done = true;
            s_coroutines.Remove(c);
            foreach (Coroutine w in c.m_waiters.ToArray())
                if (!w.m_done && w.m_waitCoroutine == c) Advance(w);
            c.m_waiters.Clear();
        }

        internal static void StopCoroutine(Coroutine c) {
            c.m_done = true;
            s_coroutines.Remove(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner) {
            for (int i = s_coroutines.Count - 1; i >= 0; i--)
                if (ReferenceEquals(s_coroutines[i].m_owner, owner)) {
                    s_coroutines[i].m_done = true;
                    s_coroutines.RemoveAt(i);
                }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay) {
            InvokeTimer t = new InvokeTimer();
            t.owner = owner;
            t.method = method;
            t.time = Time.time + delay;
            t.frame = Time.frameCount + 1;
            s_invokes.Add(t);
        }

        static void RunInvokes() {
            foreach (InvokeTimer t in s_invokes.ToArray()) {
                if (t.owner.m_destroyed) { s_invokes.Remove(t); continue; }
                if (Time.frameCount < t.frame || Time.time < t.time) continue;
                s_invokes.Remove(t);
                MethodInfo m = Messages.Find(t.owner.GetType(), t.method, 0);
                if (m != null) Messages.Invoke(m, t.owner, null);
                else
                    Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
            }
        }
    }

    /// <summary>Finds and calls script messages by name, as Unity does: on the most-derived class declaring them, any visibility.</summary>
    static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo Find(Type type, string name, int paramCount) {
            Dictionary<string, MethodInfo> byName;
            if (!s_cache.TryGetValue(type, out byName)) s_cache[type] = byName = new Dictionary<string, MethodInfo>();
            string key = paramCount == 0 ? name : name + "/" + paramCount;
            MethodInfo found;
            if (byName.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) { found = m; break; }
                if (found != null) break;
            }
            byName[key] = found;
            return found;
        }

        internal static void Send(object target, string name) {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m != null) Invoke(m, target, null);
        }

        // Calls name(arg) or name(), the one-parameter form first when there is an arg; false if neither exists.
        internal static bool Call(object target, string name, object arg) {
            MethodInfo one = Find(target.GetType(), name, 1), none = Find(target.GetType(), name, 0);
            if (one != null && (arg != null || none == null)) { Invoke(one, target, new object[] { arg }); return true; }
            if (none != null) { Invoke(none, target, null); return true; }
            return false;
        }

        internal static void Invoke(MethodInfo m, object target, object[] args) {
            // The return value is dropped. So a Start or other message declared as an IEnumerator
            // only creates its enumerator, and none of its body runs. Unity instead runs such a
            // message as a coroutine.
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Engine.Report(e.InnerException ?? e); }
        }
    }
}
