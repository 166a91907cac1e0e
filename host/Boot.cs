using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// What the player does at launch: the assets load, the scenes are known by name, the first scene opens. The
    /// GameDataManager asset comes in one of the two forms src handles: with the menu scene (the car menu; the Game
    /// scene's GameSceneManager starts each run), or, with NO_MENU_SCENE=1, without it (MainMenu's 3D garage in the
    /// Game scene is the menu and starts each run).
    /// </summary>
    public static class Boot
    {
        public const string MenuScene = "Menu";
        public const string GameScene = "Game";
        public const string ManagersScene = "Managers";

        const string kNoMenuSceneSetting = "NO_MENU_SCENE";

        /// <summary>The asset's form: whether it names a menu scene.</summary>
        public static readonly bool HasMenuScene = Environment.GetEnvironmentVariable(kNoMenuSceneSetting) != "1";

        public static void Start()
        {
            EngineHost.BuildAssets(Assets.Build);
            if (HasMenuScene)
                EngineHost.RegisterScene(MenuScene, MenuSceneBuilder.Build);
            EngineHost.RegisterScene(ManagersScene, ManagersSceneBuilder.Build);
            EngineHost.RegisterScene(GameScene, GameSceneBuilder.Build);
            SceneManager.LoadScene(HasMenuScene ? MenuScene : GameScene);
            // The load happens at the end of the first frame; the second is the first scene's first, which opens its menu.
            EngineHost.Frame();
            EngineHost.Frame();
        }
    }
}
