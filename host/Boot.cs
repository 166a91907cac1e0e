using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>What the player does at launch: the assets load, the scenes are known by name, the menu scene opens.</summary>
    public static class Boot
    {
        public const string MenuScene = "Menu";
        public const string GameScene = "Game";
        public const string ManagersScene = "Managers";

        public static void Start()
        {
            EngineHost.BuildAssets(Assets.Build);
            EngineHost.RegisterScene(MenuScene, MenuSceneBuilder.Build);
            EngineHost.RegisterScene(ManagersScene, ManagersSceneBuilder.Build);
            EngineHost.RegisterScene(GameScene, GameSceneBuilder.Build);
            SceneManager.LoadScene(MenuScene);
            // The load happens at the end of the first frame; the second is the menu scene's first, which opens its main screen.
            EngineHost.Frame();
            EngineHost.Frame();
        }
    }
}
