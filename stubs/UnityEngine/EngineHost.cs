// Stand-in for the Unity player loop: scene builders, assets, the frame, script messages, and the screen's labels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static readonly Dictionary<string, Action> sSceneBuilders = new Dictionary<string, Action>();
        /// <summary>Scene names in the order registered: their build indexes.</summary>
        internal static readonly List<string> sSceneOrder = new List<string>();
        internal static int sBuildingAssets;
        static int sDeferDepth;
        static readonly List<Object> sDeferred = new List<Object>();
        internal static readonly List<Object> sPendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<Component> sStartQueue = new List<Component>();
        static readonly List<Component> sUpdate = new List<Component>();
        static readonly List<Component> sFixedUpdate = new List<Component>();
        static readonly List<Component> sLateUpdate = new List<Component>();
        static readonly List<Component> sOnGUI = new List<Component>();
        /// <summary>Live (non-asset) components by their exact type, in the order they were made.</summary>
        static readonly Dictionary<Type, List<Component>> sByType = new Dictionary<Type, List<Component>>();
        static readonly Dictionary<Type, List<Type>> sTypesAssignableTo = new Dictionary<Type, List<Type>>();

        // ================= the host's API =================

        /// <summary>SceneManager.LoadScene / Application.LoadLevel(Async) run this builder for that scene name.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!sSceneBuilders.ContainsKey(name))
                sSceneOrder.Add(name);
            sSceneBuilders[name] = build;
        }

        /// <summary>GameObjects made inside are assets (prefabs): in no scene, sent no messages, never found.</summary>
        public static void BuildAssets(Action build)
        {
            sBuildingAssets++;
            BeginDefer();
            try
            {
                build();
            }
            finally
            {
                sBuildingAssets--;
                EndDefer();
            }
        }

        /// <summary>One frame of 1/60 s (scaled by Time.timeScale).</summary>
        public static void Frame()
        {
            Input.BeginFrame();
            Time.Advance();
            RunStarts();
            while (Time.NextFixedStep())
            {
                Time.sInFixedStep = true;
                try
                {
                    foreach (Component c in sFixedUpdate.ToArray())
                    {
                        if (IsRunning(c))
                            Call(c, Messages(c.GetType()).FixedUpdate);
                    }
                    PhysicsWorld.Step(Time.fixedDeltaTime);
                    RunCoroutines(Coroutine.Wait.FixedUpdate);
                }
                finally
                {
                    Time.sInFixedStep = false;
                }
            }
            RunStarts();
            foreach (Component c in sUpdate.ToArray())
            {
                if (IsRunning(c))
                    Call(c, Messages(c.GetType()).Update);
            }
            RunCoroutines(Coroutine.Wait.Frame);
            foreach (Component c in sLateUpdate.ToArray())
            {
                if (IsRunning(c))
                    Call(c, Messages(c.GetType()).LateUpdate);
            }
            Render();
            foreach (Component c in sOnGUI.ToArray())
            {
                if (IsRunning(c))
                    GUI.Draw(c, Messages(c.GetType()).OnGUI);
            }
            RunCoroutines(Coroutine.Wait.EndOfFrame);
            FlushDestroys();
            SceneManager.ProcessLoads();
            FlushDestroys();
        }

        /// <summary>Frame() for round(seconds * 60) frames, whatever the time scale.</summary>
        public static void Run(float seconds)
        {
            long frames = (long)Math.Round(seconds * 60.0);
            for (long i = 0; i < frames; i++)
                Frame();
        }

        /// <summary>OnApplicationQuit to every live script, then PlayerPrefs.Save().</summary>
        public static void Quit()
        {
            foreach (List<Component> list in new List<List<Component>>(sByType.Values))
            {
                foreach (Component c in list.ToArray())
                {
                    if (!c.m_Destroyed)
                        Call(c, Messages(c.GetType()).OnApplicationQuit);
                }
            }
            PlayerPrefs.Save();
        }

        /// <summary>A label whose text changed: prints "[ui] Root/Child/Label: text" when the label is on screen.</summary>
        public static void ShowLabel(Component label, string text)
        {
            if (label == null || (object)label.m_GameObject == null || label.m_GameObject.m_IsAsset || !OnScreen(label))
                return;
            Console.WriteLine("[ui] " + PathOf(label.transform) + ": " + text);
        }

        /// <summary>What the player sees: the label's object is active, the label enabled, no CanvasGroup above it at alpha 0.</summary>
        static bool OnScreen(Component label)
        {
            return label.m_GameObject.activeInHierarchy && (!(label is Behaviour b) || b.m_Enabled) && CanvasGroup.Shows(label.transform);
        }

        /// <summary>"Root/Child/Label: text" for every IScreenLabel on screen, scene by scene, depth first.</summary>
        public static List<string> ScreenTexts()
        {
            List<string> texts = new List<string>();
            foreach (SceneData s in SceneManager.AllScenes())
            {
                foreach (GameObject root in s.roots.ToArray())
                    CollectLabels(root.m_Transform, texts);
            }
            return texts;
        }

        static void CollectLabels(Transform t, List<string> texts)
        {
            if (!t.m_GameObject.m_ActiveSelf)
                return;
            foreach (Component c in t.m_GameObject.m_Components)
            {
                IScreenLabel label = c as IScreenLabel;
                if (label != null && OnScreen(c))
                    texts.Add(PathOf(t) + ": " + label.ScreenText);
            }
            foreach (Transform child in t.m_Children)
                CollectLabels(child, texts);
        }

        /// <summary>An animator controller asset; its first state is the one an enabled Animator enters.</summary>
        public static RuntimeAnimatorController AnimatorController(string name)
        {
            return new RuntimeAnimatorController { name = name };
        }

        /// <summary>A state of length seconds; when it ends the animator goes on to next (if given).</summary>
        public static void AddAnimatorState(RuntimeAnimatorController controller, string state, float length, string next = null, params StateMachineBehaviour[] behaviours)
        {
            controller.states.Add(new RuntimeAnimatorController.State { name = state, length = length, next = next, behaviours = behaviours });
        }

        /// <summary>An animation event: at time seconds into the state, the method is called on the animator's object
        /// (with the event's parameter, if it has one).</summary>
        public static void AddAnimatorEvent(RuntimeAnimatorController controller, string state, float time, string method, object parameter = null)
        {
            controller.Find(state).events.Add((time, method, parameter));
        }

        /// <summary>SetTrigger(trigger) takes the animator from state "from" (null: any state) to state "to".</summary>
        public static void AddAnimatorTransition(RuntimeAnimatorController controller, string from, string trigger, string to)
        {
            controller.transitions.Add(new[] { from, trigger, to });
        }

        /// <summary>"Root/Child/Label".</summary>
        public static string PathOf(Transform t)
        {
            StringBuilder path = new StringBuilder(t.m_GameObject.m_Name);
            for (Transform p = t.m_Parent; (object)p != null; p = p.m_Parent)
                path.Insert(0, p.m_GameObject.m_Name + "/");
            return path.ToString();
        }

        // ================= the loop's parts =================

        static bool IsRunning(Component c) { return !c.m_Destroyed && c.m_Started && c.m_EnableCalled; }

        /// <summary>Start for every component enabled since; components that Start makes start in the same pass.</summary>
        static void RunStarts()
        {
            for (int pass = 0; sStartQueue.Count > 0 && pass < 100; pass++)
            {
                Component[] batch = sStartQueue.ToArray();
                sStartQueue.Clear();
                foreach (Component c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_EnableCalled)
                        continue;
                    c.m_Started = true;
                    Call(c, Messages(c.GetType()).Start);
                }
            }
        }

        /// <summary>Steps the coroutines due in this phase; one waiting on another that just ended goes on at once.</summary>
        static void RunCoroutines(Coroutine.Wait phase)
        {
            HashSet<Coroutine> stepped = new HashSet<Coroutine>();
            Coroutine[] due = sCoroutines.ToArray();
            while (due.Length > 0)
            {
                List<Coroutine> next = new List<Coroutine>();
                foreach (Coroutine co in due)
                {
                    if (!stepped.Contains(co) && co.Ready(phase))
                    {
                        stepped.Add(co);
                        co.Step();
                    }
                }
                if (stepped.Count == 0 || phase != Coroutine.Wait.Frame)
                    break;
                foreach (Coroutine co in sCoroutines)
                {
                    if (co.WaitsOnOther && !stepped.Contains(co) && co.Ready(phase))
                        next.Add(co);
                }
                due = next.ToArray();
            }
            sCoroutines.RemoveAll(co => co.m_Done);
        }

        static void FlushDestroys()
        {
            while (sPendingDestroy.Count > 0)
            {
                Object[] batch = sPendingDestroy.ToArray();
                sPendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    if (!o.m_Destroyed)
                        o.DestroyNow();
                }
            }
        }

        // ================= lifecycle =================

        internal static void BeginDefer() { sDeferDepth++; }

        /// <summary>Ends a deferred stretch; at the outermost end, Awake/OnEnable for everything made meanwhile.</summary>
        internal static void EndDefer()
        {
            if (--sDeferDepth > 0)
                return;
            while (sDeferred.Count > 0)
            {
                Object[] batch = sDeferred.ToArray();
                sDeferred.Clear();
                foreach (Object o in batch)
                {
                    Component c = o as Component;
                    if ((object)c != null && (c.m_Destroyed || !c.m_GameObject.activeInHierarchy))
                        continue;
                    AwakeAndEnable(o);
                }
            }
        }

        /// <summary>A component (or ScriptableObject) that may now be awake and enabled: Awake, OnEnable as due.</summary>
        internal static void Wake(Object o)
        {
            if (o.m_Destroyed)
                return;
            Component c = o as Component;
            if ((object)c != null && ((object)c.m_GameObject == null || c.m_GameObject.m_IsAsset))
                return;
            if (sDeferDepth > 0)
            {
                sDeferred.Add(o);
                return;
            }
            if ((object)c != null && !c.m_GameObject.activeInHierarchy)
                return;
            AwakeAndEnable(o);
        }

        static void AwakeAndEnable(Object o)
        {
            MessageSet m = Messages(o.GetType());
            if (!o.m_Awoken)
            {
                o.m_Awoken = true;
                Call(o, m.Awake);
            }
            Component c = o as Component;
            if (o.m_Destroyed || o.m_EnableCalled || (o is Behaviour b && !b.m_Enabled))
                return;
            if ((object)c != null && !c.m_GameObject.activeInHierarchy)
                return;
            o.m_EnableCalled = true;
            Call(o, m.OnEnable);
            if ((object)c != null && !c.m_Started && !c.m_StartQueued)
            {
                c.m_StartQueued = true;
                sStartQueue.Add(c);
            }
        }

        internal static void Disable(Object o)
        {
            if (!o.m_EnableCalled)
                return;
            o.m_EnableCalled = false;
            Call(o, Messages(o.GetType()).OnDisable);
        }

        /// <summary>The object became active or inactive in the hierarchy: messages down its tree.</summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsAsset)
                return;
            if (nowActive)
                ActivateTree(go);
            else
                DisableTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                Wake(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                    ActivateTree(child.m_GameObject);
            }
        }

        /// <summary>OnDisable for every enabled script in the tree; their coroutines stop.</summary>
        internal static void DisableTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Disable(c);
                StopCoroutines(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                DisableTree(child.m_GameObject);
        }

        /// <summary>OnDestroy for every awoken script in the tree, then all of it is gone.</summary>
        internal static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && !c.m_Destroyed)
                    Call(c, Messages(c.GetType()).OnDestroy);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                DestroyTree(child.m_GameObject);
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                Unregister(c);
            }
            go.m_Destroyed = true;
        }

        internal static void StopCoroutines(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb == null)
                return;
            foreach (Coroutine co in mb.m_Coroutines.ToArray())
                co.Stop();
        }

        // ================= live components =================

        internal static void Register(Component c)
        {
            if (c is Transform)
                return;
            Type t = c.GetType();
            if (!sByType.TryGetValue(t, out List<Component> list))
            {
                sByType[t] = list = new List<Component>();
                sTypesAssignableTo.Clear();
            }
            list.Add(c);
            MessageSet m = Messages(t);
            if (m.Update != null)
                sUpdate.Add(c);
            if (m.FixedUpdate != null)
                sFixedUpdate.Add(c);
            if (m.LateUpdate != null)
                sLateUpdate.Add(c);
            if (m.OnGUI != null)
                sOnGUI.Add(c);
        }

        internal static void Unregister(Component c)
        {
            if (c is Transform)
                return;
            Type t = c.GetType();
            if (sByType.TryGetValue(t, out List<Component> list))
                list.Remove(c);
            MessageSet m = Messages(t);
            if (m.Update != null)
                sUpdate.Remove(c);
            if (m.FixedUpdate != null)
                sFixedUpdate.Remove(c);
            if (m.LateUpdate != null)
                sLateUpdate.Remove(c);
            if (m.OnGUI != null)
                sOnGUI.Remove(c);
        }

        /// <summary>Live components of the type (or derived from it, or implementing it).</summary>
        internal static IEnumerable<Component> LiveComponents(Type type)
        {
            if (!sTypesAssignableTo.TryGetValue(type, out List<Type> types))
            {
                types = new List<Type>();
                foreach (Type t in sByType.Keys)
                {
                    if (type.IsAssignableFrom(t))
                        types.Add(t);
                }
                sTypesAssignableTo[type] = types;
            }
            foreach (Type t in types)
            {
                foreach (Component c in sByType[t])
                    yield return c;
            }
        }

        // ================= messages by name =================

        internal sealed class MessageSet
        {
            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;
            public readonly Dictionary<string, List<MethodInfo>> byName = new Dictionary<string, List<MethodInfo>>();
        }

        static readonly Dictionary<Type, MessageSet> sMessages = new Dictionary<Type, MessageSet>();

        internal static MessageSet Messages(Type t)
        {
            if (sMessages.TryGetValue(t, out MessageSet m))
                return m;
            m = new MessageSet();
            m.Awake = FindMessage(t, m, "Awake");
            m.OnEnable = FindMessage(t, m, "OnEnable");
            m.Start = FindMessage(t, m, "Start");
            m.Update = FindMessage(t, m, "Update");
            m.FixedUpdate = FindMessage(t, m, "FixedUpdate");
            m.LateUpdate = FindMessage(t, m, "LateUpdate");
            m.OnGUI = FindMessage(t, m, "OnGUI");
            m.OnDisable = FindMessage(t, m, "OnDisable");
            m.OnDestroy = FindMessage(t, m, "OnDestroy");
            m.OnApplicationQuit = FindMessage(t, m, "OnApplicationQuit");
            sMessages[t] = m;
            return m;
        }

        static MethodInfo FindMessage(Type t, MessageSet m, string name)
        {
            foreach (MethodInfo mi in Methods(t, m, name))
            {
                if (mi.GetParameters().Length == 0)
                    return mi;
            }
            return null;
        }

        /// <summary>The type's methods of that name with at most one parameter, any visibility, most derived first.</summary>
        static List<MethodInfo> Methods(Type t, MessageSet m, string name)
        {
            if (m.byName.TryGetValue(name, out List<MethodInfo> found))
                return found;
            found = new List<MethodInfo>();
            for (Type k = t; k != null && k != typeof(Object); k = k.BaseType)
            {
                foreach (MethodInfo mi in k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1)
                        found.Add(mi);
                }
            }
            m.byName[name] = found;
            return found;
        }

        /// <summary>Calls a message; an IEnumerator it returns runs as a coroutine; an exception is logged.</summary>
        internal static void Call(Object target, MethodInfo method, params object[] args)
        {
            if (method == null)
                return;
            object result;
            try
            {
                result = method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            // Any message whose method returns an IEnumerator starts a coroutine here, Awake and
            // Update included, provided the script is not destroyed and its object is active;
            // Unity runs only some messages, Start among them, as coroutines.
            if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                mb.StartCoroutine(routine);
        }

        /// <summary>SendMessage to one script: the method of that name taking the value, else one taking nothing.</summary>
        internal static bool SendTo(Component c, string name, object value)
        {
            List<MethodInfo> methods = Methods(c.GetType(), Messages(c.GetType()), name);
            if (methods.Count == 0)
                return false;
            MethodInfo noArg = null;
            foreach (MethodInfo mi in methods)
            {
                ParameterInfo[] ps = mi.GetParameters();
                if (ps.Length == 0)
                {
                    if (noArg == null)
                        noArg = mi;
                    continue;
                }
                Type pt = ps[0].ParameterType;
                if (value == null ? (!pt.IsValueType || Nullable.GetUnderlyingType(pt) != null) : pt.IsInstanceOfType(value))
                {
                    Call(c, mi, value);
                    return true;
                }
            }
            if (noArg != null)
                Call(c, noArg);
            else
                Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": the value does not fit its parameter.");
            return true;
        }
    }
}
