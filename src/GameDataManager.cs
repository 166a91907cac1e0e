/*
 * Central game data asset, reached as a singleton, holding the title, player and social data, the
 * car, wheel and power-up collections, and the scene names. It stores the selected car in
 * PlayerPrefs through a lazily created reactive property. It also spawns player cars and applies
 * their color, wheel and power-up configuration. Scene switches go through LoadScene, which
 * notifies and destroys root objects, empties the pools, starts an asynchronous load and returns
 * an observable for the next scene. The manager scene is loaded additively at most once while the
 * static flag stays set.
 */
using Solvaro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using System;
using UniRx;
using PathologicalGames;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

[CreateAssetMenu]
public class GameDataManager : SingletonDataObject< GameDataManager >
{
    public static readonly string AssetPath = "Models/Game.asset";
    /// <summary>
    /// PlayerPrefs key under which the selected car's model name is stored.
    /// </summary>
    public static readonly string SelectionConfigString = "selection.car";
    [SerializeField] TitleData m_TitleData;
    [SerializeField] PlayerData m_PlayerData;
    [SerializeField] SocialData m_SocialData;
    [SerializeField] string     m_GameSceneName;
    [SerializeField] string     m_MenuSceneName;
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field name.
    /// </summary>
    [SerializeField] [FormerlySerializedAs("m_PoolsSceneName")] string m_ManagerSceneName;
    [SerializeField] CarGlobals m_CarGlobals;
    [SerializeField] CarPrefabCollection        m_Cars;
    [SerializeField] PlayerCarPrefabCollection  m_PlayerCars;
    [SerializeField] WheelPrefabCollection m_Wheels;
    [SerializeField] PowerUpCollection m_PowerUps;
    [SerializeField] Font       m_DamageFont;
    [SerializeField] Material   m_DamageFontMaterial;
    [SerializeField] string     m_CachePath;

    public TitleData titleData {
        get {
            return m_TitleData;
        }
    }
    
    public PlayerData playerData {
        get {
            return m_PlayerData;
        }
    }

    public SocialData socialData {
        get {
            return m_SocialData;
        }
    }
    
    TextureCache mTextureCache;
    public TextureCache textureCache {
        get {
            return mTextureCache;
        }
    }

    /// <summary>
    /// Created on first access to SelectedCar rather than when the asset loads.
    /// </summary>
    private ReactiveProperty< CarSelection > mCarSelection;
	public CarSelection SelectedCar {
        get {
            _InitCarSelection();
            
            return mCarSelection.Value;
        }
        set {
            _InitCarSelection();
            
            mCarSelection.Value = value;
        }
    }
    
    public string gameSceneName {
        get {
            return m_GameSceneName;
        }
    }
    
    public string menuSceneName {
        get {
            return m_MenuSceneName;
        }
    }
    
    public string managerSceneName {
        get {
            return m_ManagerSceneName;
        }
    }
    
    public CarGlobals carGlobals {
        get {
            return m_CarGlobals;
        }
    }
    
    public CarPrefabCollection Cars {
        get {
            return m_Cars;
        }
    }
    
    public PlayerCarPrefabCollection PlayerCars {
        get {
            return m_PlayerCars;
        }
    }
    
    public WheelPrefabCollection Wheels {
        get {
            return m_Wheels;
        }
    }
    
    public PowerUpCollection PowerUps {
        get {
            return m_PowerUps;
        }
    }
    
    public Font DamageFont {
        get {
            return m_DamageFont;
        }
    }
    
    public Material DamageFontMaterial {
        get {
            return m_DamageFontMaterial;
        }
    }
    
    /// <summary>
    /// If the player car collection has no prefab under the saved name, the unlockable model name
    /// of GetObject(0) is used instead. The subscription then writes every published selection back
    /// to PlayerPrefs, storing an empty string for null.
    /// </summary>
    private void _InitCarSelection()
    {
        if(mCarSelection == null)
        {
            // Default to the starter car if we don't have something selected
            string modelName = PlayerPrefs.GetString(SelectionConfigString);
            if(!PlayerCars.ContainsPrefab(modelName))
            {
                modelName = m_PlayerCars.GetObject(0).unlockable.modelName; 
            }
            mCarSelection = new ReactiveProperty<CarSelection>( new CarSelection(modelName));
            mCarSelection.Subscribe(selection => PlayerPrefs.SetString(SelectionConfigString, selection == null ? string.Empty :selection.modelName));
        }
    }
    
    public void CreateManagersAndSpawnPools()
    {
        // Loading is skipped when pools already exist or an earlier call has set the static flag.
        // The flag is set right after the call because the additive load itself completes later.
        if(SpawnPools.Active != null || msHasSpawnedPools)
            return;

          SceneManager.LoadScene( m_ManagerSceneName, LoadSceneMode.Additive );
          msHasSpawnedPools = true;
    }
    
    /// <summary>
    /// Stops at the first scene that is not loaded. Every root of a scene receives OnSceneCleanUp
    /// before any root is destroyed, so receivers can still reach the other objects.
    /// </summary>
    void DestroyAllRootObjects()
    {
        for ( int i = 0, stop = SceneManager.sceneCount; i < stop; i++ )
        {
            var scene = SceneManager.GetSceneAt(i);

            // Scenes are loaded after each other and are loaded when all underlying scenes are done loading.
            // Therefore we can stop once a scene is not loaded.
            if( !scene.isLoaded )
                break;

            var rootObjects = scene.GetRootGameObjects();

            foreach(GameObject obj in rootObjects)
            {
                if(obj != null)
                    obj.BroadcastMessage("OnSceneCleanUp", null, SendMessageOptions.DontRequireReceiver);
            }

            foreach(GameObject obj in rootObjects)
            {
                Destroy( obj );
            }
        }
    }
    
    /// <summary>
    /// Despawns every SpawnPool beneath the active SpawnPools object, then everything tracked by
    /// ObjectPools.
    /// </summary>
    void ClearPools()
    {
        SpawnPools activePools = SpawnPools.Active;
        
        if(SpawnPools.Active != null)
        {
            // Clear all referenced pools before destroying the global object
            SpawnPool[] pools = activePools.GetComponentsInChildren<SpawnPool>();
            foreach(SpawnPool p in pools)
            {
                p.DespawnAll();
            }
        }
                
        // Despawn all individually spawned objects as well
        ObjectPools.DespawnAll();
    }

    /// <summary>
    /// Only in play mode does the asset make itself the active instance, and it creates a texture
    /// cache only when a cache path is set.
    /// </summary>
    void OnEnable(){
        if(Application.isPlaying)
        {
            MakeActive();

            if(!string.IsNullOrEmpty( m_CachePath ))
            {
                mTextureCache = new TextureCache( m_CachePath );
            }
        }
    }
    
    void OnDisable()
    {
        // The active reference is cleared only when it points to this instance, so disabling
        // another copy leaves it in place.
        if(msActive.Value == this)
            msActive.Value = null;
        
        mTextureCache = null;
    }
    
    /// <summary>
    /// A null selection passes a null model name and applies no configuration;
    /// PlayerCarPrefabCollection.SpawnCar falls back to its default prefab when the name finds
    /// nothing.
    /// </summary>
    public PlayerCar SpawnCar(CarSelection carSelection, Vector3 position, Quaternion rotation)
    {
        string modelName = null;
        if( carSelection != null)
            modelName = carSelection.modelName;
        PlayerCar car = m_PlayerCars.SpawnCar( modelName, position, rotation );
        
        if( carSelection != null)
            ApplyCarConfiguration( car, carSelection.configuration );
        
        return car;
    }

    static bool msHasSpawnedPools;
    
    /// <summary>
    /// Each part is replaced only when its source is present. The color material needs the player
    /// car collection, which creates a new material instance for it. The wheels need the wheel
    /// collection, and the power-up needs the power-up collection.
    /// </summary>
    public void ApplyCarConfiguration (PlayerCar playerCar, CarConfiguration configuration)
    {
        if(playerCar == null)
            return;
        
        // Replace the material
        UnlockableCarInfo.CarMaterial carMaterial = playerCar.unlockable.GetMaterialOrDefault( configuration.color );
        if( carMaterial != null && m_PlayerCars != null)
        {
            Material newMaterial = m_PlayerCars.CreateMaterial( carMaterial );
            playerCar.car.ReplaceMaterial( newMaterial );
        }
        
        // Replace the wheels
        if( m_Wheels != null )
        {
            WheelMesh wheelInfo = m_Wheels.GetObjectOrDefault( configuration.wheels );
            playerCar.car.ReplaceWheels( wheelInfo );
        }
        
        // Replace the PowerUp
        if( m_PowerUps != null )
        {
            PowerUpInfo powerup = m_PowerUps.FindObject( configuration.powerup );
            playerCar.car.ReplacePowerUp( powerup, playerCar );
        }
    }
    

    IObservable<Solvaro.SceneManager> LoadScene(string sceneName)
    {
        // The next-scene observable is taken before teardown and before the load starts, then
        // returned so callers can wait for the new scene.
        IObservable<Solvaro.SceneManager> observable = Solvaro.SceneManager.NextScene;

        DestroyAllRootObjects();
        ClearPools();
        
        Application.LoadLevelAsync(sceneName);

        return observable;
    }
    
    /// <summary>
    /// LaunchGame sets MainMenu.StartQueued. LaunchMenu clears it only when no menu scene is set,
    /// and then loads the game scene instead.
    /// </summary>
    public IObservable<Solvaro.SceneManager> LaunchGame()
    {
        MainMenu.StartQueued = true;
        return LoadScene( m_GameSceneName );
    }
    
    public IObservable<Solvaro.SceneManager> LaunchMenu()
    {
        if(!string.IsNullOrEmpty(m_MenuSceneName))
        {
            return LoadScene( m_MenuSceneName );
        } else
        {
            MainMenu.StartQueued = false;
            return LoadScene( m_GameSceneName );
        }
    }
}
