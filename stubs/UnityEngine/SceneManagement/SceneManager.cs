// Stand-in for UnityEngine.SceneManagement: scenes are made by the builders registered in EngineHost, loaded at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>A loaded (or once loaded) scene and its root objects.</summary>
    internal sealed class SceneData
    {
        public readonly string name;
        public readonly int buildIndex;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();

        public SceneData(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        /// <summary>
        /// The path is always built as Assets/Scenes/&lt;name&gt;.unity from the name alone, while
        /// Unity gives the scene asset's real location, which can be in any folder.
        /// </summary>
        public string path { get { return buildIndex < 0 ? "" : "Assets/Scenes/" + name + ".unity"; } }
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        /// <summary>"Assets/Scenes/&lt;name&gt;.unity" for a registered scene.</summary>
        public string path { get { return m_Data == null ? null : m_Data.path; } }

        public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }

        public bool IsValid() { return m_Data != null; }

        /// <summary>
        /// An invalid scene gives an empty array here and an unloaded one still gives its root
        /// list, while Unity throws an ArgumentException for a scene that is invalid or not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() { return m_Data == null ? new GameObject[0] : m_Data.roots.ToArray(); }
    }

    public static class SceneManager
    {
        struct LoadRequest
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        static readonly List<SceneData> sLoaded = new List<SceneData>();
        static readonly List<LoadRequest> sRequests = new List<LoadRequest>();
        static SceneData sActive;
        static SceneData sDontDestroy;
        /// <summary>The scene whose builder is running; new objects go there.</summary>
        static SceneData sBuilding;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount { get { return sLoaded.Count; } }

        public static Scene GetSceneAt(int index) { return new Scene(sLoaded[index]); }

        public static Scene GetSceneByPath(string scenePath)
        {
            foreach (SceneData s in sLoaded)
            {
                if (s.path == scenePath)
                    return new Scene(s);
            }
            return new Scene(null);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Request(sceneName, mode); }

        /// <summary>Queues a load for the end of the frame; an unregistered name logs an error and gives null.</summary>
        internal static AsyncOperation Request(string sceneName, LoadSceneMode mode)
        {
            if (!EngineHost.sSceneBuilders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            sRequests.Add(new LoadRequest { name = sceneName, mode = mode, operation = op });
            return op;
        }

        internal static SceneData ActiveScene { get { return sActive; } }

        internal static SceneData DontDestroyScene
        {
            get
            {
                if (sDontDestroy == null)
                    sDontDestroy = new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };
                return sDontDestroy;
            }
        }

        internal static SceneData SceneForNewObjects()
        {
            if (sBuilding != null)
                return sBuilding;
            if (sActive == null)
            {
                sActive = new SceneData("Untitled", -1) { isLoaded = true };
                sLoaded.Add(sActive);
            }
            return sActive;
        }

        /// <summary>The loaded scenes, then the DontDestroyOnLoad one.</summary>
        internal static List<SceneData> AllScenes()
        {
            List<SceneData> all = new List<SceneData>(sLoaded);
            if (sDontDestroy != null)
                all.Add(sDontDestroy);
            return all;
        }

        /// <summary>Runs the queued loads (end of frame).</summary>
        internal static void ProcessLoads()
        {
            while (sRequests.Count > 0)
            {
                LoadRequest r = sRequests[0];
                sRequests.RemoveAt(0);
                Load(r);
            }
        }

        static void Load(LoadRequest r)
        {
            if (r.mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in sLoaded.ToArray())
                {
                    foreach (GameObject root in old.roots.ToArray())
                        root.DestroyNow();
                    old.isLoaded = false;
                }
                sLoaded.Clear();
                sActive = null;
            }
            SceneData scene = new SceneData(r.name, EngineHost.sSceneOrder.IndexOf(r.name));
            sLoaded.Add(scene);
            if (sActive == null)
                sActive = scene;
            sBuilding = scene;
            EngineHost.BeginDefer();
            try
            {
                EngineHost.sSceneBuilders[r.name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                sBuilding = null;
                scene.isLoaded = true;
                EngineHost.EndDefer();
            }
            if (sceneLoaded != null)
                sceneLoaded(new Scene(scene), r.mode);
            r.operation.isDone = true;
        }
    }
}
