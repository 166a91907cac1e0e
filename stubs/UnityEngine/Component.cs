// Stand-in for UnityEngine's Component: the part of a GameObject, with shortcuts to its object's components and messages.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        /// <summary>The object being given a new component, so the component's constructor already knows it.</summary>
        [ThreadStatic] internal static GameObject sOwner;

        internal GameObject m_GameObject;
        // Lifecycle state kept by EngineHost (Awake and OnEnable flags are on Object).
        internal bool m_Started;
        internal bool m_StartQueued;

        public Component()
        {
            m_GameObject = sOwner;
        }

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return (object)m_GameObject == null ? null : m_GameObject.m_Transform; } }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

        /// <summary>The first T on this object or up its parents (active objects only).</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; (object)t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.activeInHierarchy)
                {
                    T found = t.m_GameObject.GetComponent<T>();
                    if (found != null)
                        return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

        public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, options); }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

        /// <summary>Removes this component: OnDisable and OnDestroy as due, then it is gone from its object.</summary>
        internal override void DestroyNow()
        {
            if (m_Destroyed)
                return;
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'. Destroy the GameObject instead.");
                return;
            }
            EngineHost.Disable(this);
            EngineHost.StopCoroutines(this);
            if (m_Awoken)
                EngineHost.Call(this, EngineHost.Messages(GetType()).OnDestroy);
            if ((object)m_GameObject != null)
                m_GameObject.m_Components.Remove(this);
            m_Destroyed = true;
            EngineHost.Unregister(this);
        }
    }
}
