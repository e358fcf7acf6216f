// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled or disabled.
namespace UnityEngine
{
    /// <summary>A component with an enabled flag; toggling it on an active object sends OnEnable/OnDisable.</summary>
    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled {
            get { return m_enabled; }
            set {
                if (m_enabled == value) return;
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null || !m_go.activeInHierarchy) return;
                if (value) Engine.AwakeAndEnable(mb);
                else Engine.Disable(mb);
            }
        }
        public bool isActiveAndEnabled { get { return m_enabled && m_go.activeInHierarchy; } }
    }
}
