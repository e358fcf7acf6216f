// Stand-in for UnityEngine.ScriptableObject (Unity engine): data assets made from code.
using System;

namespace UnityEngine
{
    /// <summary>A data object; gets Awake and OnEnable when created, OnDisable and OnDestroy when destroyed.</summary>
    public class ScriptableObject : Object
    {
        internal bool m_enableSent;

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.AddScriptable(so);
            return so;
        }
    }
}
