// Stand-in for UnityEngine's ScriptableObject: a data asset; CreateInstance runs its Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.m_Name = "";
            EngineHost.Wake(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
                return;
            EngineHost.Disable(this);
            if (m_Awoken)
                EngineHost.Call(this, EngineHost.Messages(GetType()).OnDestroy);
            m_Destroyed = true;
        }
    }
}
