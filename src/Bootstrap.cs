using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent loader of the additive sub-scenes (the world tiles). A static scene is loaded once per run:
/// when it has loaded, its root objects are kept (DontDestroyOnLoad), so reloading the game scene neither
/// unloads nor cleans them up, and the SceneLoader of the next game scene finds it already loaded.
/// </summary>
public class Bootstrap : SingletonObject<Bootstrap>
{
	/// <summary>
	/// A sub-scene requested by name; scene and loaded are filled in once it has loaded.
	/// </summary>
	public class StaticScene
	{
		/// <summary>
		/// The roots of a static scene, taken when it loaded; they stay here after they leave the scene.
		/// </summary>
		public GameObject[] rootObjects;

		public Scene scene { get; internal set; }
		public bool loaded { get; internal set; }

		internal string name;
		internal bool isStatic;
		internal bool loading;
	}

	Dictionary<string, StaticScene> mStaticScenes = new Dictionary<string, StaticScene>();
	List<StaticScene> mPending = new List<StaticScene>();

	protected override void OnAwake()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// Registers the scene as static and returns its entry, which is already loaded when an earlier scene
	/// asked for it.
	/// </summary>
	public StaticScene AddStaticScene(string sceneName)
	{
		StaticScene entry;
		if (!mStaticScenes.TryGetValue(sceneName, out entry))
		{
			entry = new StaticScene { name = sceneName, isStatic = true };
			mStaticScenes.Add(sceneName, entry);
		}
		return entry;
	}

	/// <summary>
	/// Starts loading the scene and returns its entry. A static scene that is loaded or loading is not
	/// loaded a second time.
	/// </summary>
	public StaticScene LoadScene(string sceneName, LoadSceneMode mode, bool isStatic)
	{
		StaticScene entry = isStatic ? AddStaticScene(sceneName) : new StaticScene { name = sceneName };
		if (entry.loaded || entry.loading)
			return entry;

		entry.loading = true;
		mPending.Add(entry);
		SceneManager.LoadScene(sceneName, mode);
		return entry;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		string sceneName = Path.GetFileNameWithoutExtension(scene.path);
		StaticScene entry = mPending.Find(pending => pending.name == sceneName);
		if (entry == null)
			return;

		mPending.Remove(entry);
		entry.scene = scene;
		entry.loaded = true;
		entry.loading = false;

		if (entry.isStatic)
		{
			entry.rootObjects = scene.GetRootGameObjects();
			foreach (GameObject root in entry.rootObjects)
				DontDestroyOnLoad(root);
		}
	}
}
