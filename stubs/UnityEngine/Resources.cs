// Stand-in for UnityEngine.Resources (Unity engine): assets loaded by path, registered by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Assets by path; the host fills the registry with Register.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        /// <summary>Stand-in API: makes asset loadable at path.</summary>
        public static void Register(string path, Object asset) { s_assets[path] = asset; }

        public static Object Load(string path) {
            Object o;
            return s_assets.TryGetValue(path, out o) && o ? o : null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>Nothing to free here; the returned operation is already done.</summary>
        public static AsyncOperation UnloadUnusedAssets() {
            AsyncOperation op = new AsyncOperation();
            op.progress = 1f;
            op.isDone = true;
            return op;
        }
    }
}
