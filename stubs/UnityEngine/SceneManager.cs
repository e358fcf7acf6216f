// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes loaded by name from builders
// the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene; only its name is kept.</summary>
    public struct Scene
    {
        readonly string m_name;
        internal Scene(string name) { m_name = name; }
        public string name { get { return m_name; } }
    }

    /// <summary>
    /// Loads scenes at the start of the next frame: every root not kept by DontDestroyOnLoad is
    /// destroyed, then the scene's builder (registered by the host) creates the new objects.
    /// </summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> s_async = new List<KeyValuePair<string, AsyncOperation>>();
        static string s_pending;
        static string s_active = "";

        /// <summary>Stand-in API: build creates the scene's objects when the scene named name loads.</summary>
        public static void RegisterScene(string name, Action build) { s_builders[name] = build; }

        public static Scene GetActiveScene() { return new Scene(s_active); }

        /// <summary>Loads the scene at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) {
            if (!s_builders.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered"); return; }
            s_pending = sceneName;
        }

        /// <summary>Progress goes to 0.9 over three frames, waits there while allowSceneActivation is false, then the scene loads and isDone is set.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) {
            if (!s_builders.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered"); return null; }
            AsyncOperation op = new AsyncOperation();
            s_async.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        // Called by Engine.Step at the start of a frame.
        internal static void ProcessLoads() {
            foreach (KeyValuePair<string, AsyncOperation> l in s_async.ToArray()) {
                AsyncOperation op = l.Value;
                if (op.progress >= 0.9f && op.allowSceneActivation) {
                    s_async.Remove(l);
                    Load(l.Key);
                    op.progress = 1f;
                    op.isDone = true;
                }
                else if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.3f);
            }
            if (s_pending != null) {
                string n = s_pending;
                s_pending = null;
                Load(n);
            }
        }

        internal static void ResetLoads() {
            s_async.Clear();
            s_pending = null;
            s_active = "";
        }

        static void Load(string sceneName) {
            foreach (GameObject go in Engine.RootObjects)
                if (!go.m_dontDestroy) Engine.DestroyNow(go);
            s_active = sceneName;
            try { s_builders[sceneName](); }
            catch (Exception e) { Engine.Report(e); }
        }
    }
}
