// Stand-in for UnityEngine's Behaviour: a component that can be enabled and disabled (OnEnable/OnDisable follow).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value || m_Destroyed)
                    return;
                m_Enabled = value;
                if (value)
                    EngineHost.Wake(this);
                else
                    EngineHost.Disable(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }
}
