#if !SOLVARO_USE_OFFICIAL_SERVER
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class SceneLoader : MonoBehaviour
{
	[HideInInspector, SerializeField]
	public string scenePath;

    [UnityEngine.Serialization.FormerlySerializedAs("trackRootObjects")]
    public bool disableRootObjects;
    public bool isStaticScene;

    [SerializeField]
    public bool loadInEditor = true;

    public string sceneName { get { return scenePath.Split('/').Last().Replace(".unity", string.Empty); } }

    Scene mScene;
    Bootstrap.StaticScene mStaticScene;
    public Scene loadedScene { get { return mScene; } }

    public Bootstrap.StaticScene staticScene { get { return mStaticScene; } }
    
    void Awake()
    {
        if (!Application.isPlaying)
            return;
		if( string.IsNullOrEmpty ( scenePath) )
			return;

        if (isStaticScene)
        {
            Debug.Log("Adding static scene");
            mStaticScene = Bootstrap.Instance.AddStaticScene(sceneName);
            if (mStaticScene != null && mStaticScene.loaded)
            {
                Debug.Log("Scene already loaded");
                HandleSceneLoaded(mStaticScene.scene);
                return;
            }
        }

        var scene = SceneManager.GetSceneByPath(scenePath);
        if (scene.IsValid())
        {
            HandleSceneLoaded(scene);
            return;
        }
        SceneManager.sceneLoaded += SceneManager_SceneLoaded;

        var _scene = Bootstrap.Instance.LoadScene(sceneName, LoadSceneMode.Additive, isStaticScene);
        if (_scene != null && _scene.scene.IsValid())
        {
            HandleSceneLoaded(_scene.scene);
        }
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
    }

    void SceneManager_SceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        if(scene.path == scenePath)
        {
            HandleSceneLoaded(scene);
        }
    }

    void Start()
	{
	}

    void HandleSceneLoaded(Scene scene)
    {
        mScene = scene;
    }
}
#endif
