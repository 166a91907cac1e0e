// Stand-in for UnityEngine's GameObject: components, active state, tag, layer and messages sent by method name.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        /// <summary>Made inside EngineHost.BuildAssets: a prefab, in no scene and never sent messages.</summary>
        internal bool m_IsAsset;
        /// <summary>The scene this object is a root of (only meaningful while it has no parent).</summary>
        internal SceneData m_Scene;
        string m_Tag = "Untagged";
        int m_Layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_IsAsset = EngineHost.sBuildingAssets > 0;
            if (!m_IsAsset)
            {
                m_Scene = SceneManager.SceneForNewObjects();
                m_Scene.roots.Add(this);
            }
            m_Transform = (Transform)CreateComponent(rect ? typeof(RectTransform) : typeof(Transform));
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t))
                        AddComponent(t);
                }
            }
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return m_Transform; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed)
                    return false;
                Transform parent = m_Transform.m_Parent;
                return (object)parent == null || parent.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy)
                EngineHost.ActiveChanged(this, !was);
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted here; Unity throws when the tag is not defined in the tag
            // manager.
            set { m_Tag = value; }
        }

        /// <summary>
        /// Plain string comparison; Unity logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public int layer
        {
            get { return m_Layer; }
            // Any integer is kept here; Unity logs an error for a layer outside 0 to 31.
            set { m_Layer = value; }
        }

        public bool isStatic { get; set; }

        /// <summary>Finds an active object by name, or by a path "Root/Child" from a root.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (SceneData s in SceneManager.AllScenes())
            {
                foreach (GameObject root in s.roots.ToArray())
                {
                    Transform found = parts.Length > 1
                        ? (root.m_Name == parts[0] ? root.m_Transform.Find(name.Substring(parts[0].Length + 1)) : null)
                        : FindActiveByName(root.m_Transform, name);
                    if ((object)found != null && found.m_GameObject.activeInHierarchy)
                        return found.m_GameObject;
                }
            }
            return null;
        }

        static Transform FindActiveByName(Transform t, string name)
        {
            if (!t.m_GameObject.m_ActiveSelf)
                return null;
            if (t.m_GameObject.m_Name == name)
                return t;
            foreach (Transform child in t.m_Children)
            {
                Transform found = FindActiveByName(child, name);
                if ((object)found != null)
                    return found;
            }
            return null;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                    ReplaceTransform();
                return m_Transform;
            }
            if (componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("Cannot add component of abstract type " + componentType.Name + " to " + m_Name);
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && (object)GetComponent(needed) == null)
                        AddComponent(needed);
                }
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && (object)GetComponent(componentType) != null)
            {
                Debug.LogError("Can't add component " + componentType.Name + " to " + m_Name + ": it allows only one.");
                return null;
            }
            Component c = CreateComponent(componentType);
            EngineHost.Wake(c);
            return c;
        }

        /// <summary>Makes the component and attaches it, with no messages and no required components.</summary>
        internal Component CreateComponent(Type componentType)
        {
            Component.sOwner = this;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(componentType, true);
            }
            finally
            {
                Component.sOwner = null;
            }
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!m_IsAsset)
                EngineHost.Register(c);
            return c;
        }

        /// <summary>Swaps the plain Transform for a RectTransform that keeps its place, parent and children.</summary>
        void ReplaceTransform()
        {
            Transform old = m_Transform;
            RectTransform rt = (RectTransform)CreateComponent(typeof(RectTransform));
            m_Components.Remove(rt);
            m_Components[m_Components.IndexOf(old)] = rt;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if ((object)old.m_Parent != null)
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children)
                child.m_Parent = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            EngineHost.Unregister(old);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t)
                    return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t)
                    found.Add(t);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return default(T);
            T own = GetComponent<T>();
            if (own != null)
                return own;
            foreach (Transform child in m_Transform.m_Children)
            {
                T found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in m_Components)
            {
                if (c is T t)
                    found.Add(t);
            }
            foreach (Transform child in m_Transform.m_Children)
                child.m_GameObject.CollectInChildren(found, includeInactive);
        }

        // ---- messages ----

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            CheckReceived(Deliver(methodName, value), methodName, options);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                received |= t.m_GameObject.Deliver(methodName, value);
            CheckReceived(received, methodName, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            CheckReceived(Broadcast(methodName, parameter), methodName, options);
        }

        bool Broadcast(string methodName, object value)
        {
            if (!activeInHierarchy)
                return false;
            bool received = Deliver(methodName, value);
            foreach (Transform child in m_Transform.m_Children.ToArray())
                received |= child.m_GameObject.Broadcast(methodName, value);
            return received;
        }

        void CheckReceived(bool received, string methodName, SendMessageOptions options)
        {
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Calls the named method on every script of this object; inactive objects receive nothing.</summary>
        internal bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy || m_IsAsset)
                return false;
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Destroyed && EngineHost.SendTo(c, methodName, value))
                    received = true;
            }
            return received;
        }

        // ---- scenes and destruction ----

        internal SceneData SceneOf()
        {
            return m_Transform.root.m_GameObject.m_Scene;
        }

        /// <summary>Moves this root object to another scene's roots.</summary>
        internal void MoveToScene(SceneData scene)
        {
            if (m_Scene != null)
                m_Scene.roots.Remove(this);
            m_Scene = scene;
            scene.roots.Add(this);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
                return;
            EngineHost.DisableTree(this);
            EngineHost.DestroyTree(this);
            Transform parent = m_Transform.m_Parent;
            if ((object)parent != null)
                parent.m_Children.Remove(m_Transform);
            else if (m_Scene != null)
                m_Scene.roots.Remove(this);
        }
    }
}
