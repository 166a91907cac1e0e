// Stand-in for UnityEngine.Object: name, identity, Unity's "destroyed equals null", Destroy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class Object
    {
        static int sNextInstanceId;

        internal string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_DestroyPending;
        // Lifecycle state kept by EngineHost: Awake has run; OnEnable has run with no OnDisable since.
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        readonly int m_InstanceId;

        public Object()
        {
            m_InstanceId = ++sNextInstanceId;
        }

        public string name
        {
            get
            {
                Component c = this as Component;
                if ((object)c != null && (object)c.m_GameObject != null)
                    return c.m_GameObject.m_Name;
                return m_Name;
            }
            set
            {
                Component c = this as Component;
                if ((object)c != null && (object)c.m_GameObject != null)
                    c.m_GameObject.m_Name = value;
                else
                    m_Name = value;
            }
        }


        public override string ToString()
        {
            return (m_Destroyed ? "null" : name) + " (" + GetType().FullName + ")";
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null)
                return IsNull(this);
            Object o = other as Object;
            return (object)o != null && this == o;
        }

        public override int GetHashCode() { return m_InstanceId; }

        // ---- destruction ----

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.m_DestroyPending)
                return;
            obj.m_DestroyPending = true;
            EngineHost.sPendingDestroy.Add(obj);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
                return;
            obj.DestroyNow();
        }

        /// <summary>Runs the object's teardown (OnDisable, OnDestroy) and marks it destroyed.</summary>
        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if ((object)c != null)
                go = c.m_GameObject;
            if (IsNull(go))
                return;
            if ((object)go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go.m_IsAsset)
                return;
            go.MoveToScene(SceneManager.DontDestroyScene);
        }

        // ---- finding ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>
        /// Only components on objects active in the hierarchy can be returned here or by
        /// FindObjectsOfType below; Unity's versions also find other objects of the type, such as
        /// active GameObjects.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (Component c in EngineHost.LiveComponents(type))
            {
                if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy)
                    return c;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Component c in EngineHost.LiveComponents(typeof(T)))
            {
                if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy)
                    found.Add((T)(Object)c);
            }
            return found.ToArray();
        }
    }
}
