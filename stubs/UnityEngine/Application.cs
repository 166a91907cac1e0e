// Stand-in for UnityEngine's Application: playing (not in the editor), data folders, system language, level loading.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying { get { return true; } }

        public static bool isEditor { get { return false; } }

        /// <summary>"Cache" under the folder in env UNITY_DATA_PATH, else under the working directory; made on first use.</summary>
        public static string temporaryCachePath
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                string path = Path.Combine(string.IsNullOrEmpty(root) ? Directory.GetCurrentDirectory() : root, "Cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Env UNITY_STREAMING_ASSETS, else ./StreamingAssets.</summary>
        public static string streamingAssetsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS");
                return string.IsNullOrEmpty(path) ? Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets") : path;
            }
        }

        /// <summary>Env UNITY_LANGUAGE (a SystemLanguage name), else English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("UNITY_LANGUAGE");
                return !string.IsNullOrEmpty(name) && Enum.TryParse(name, true, out SystemLanguage lang) ? lang : SystemLanguage.English;
            }
        }

        /// <summary>The build index (registration order) of the active scene.</summary>
        public static int loadedLevel
        {
            get { return SceneManager.ActiveScene == null ? -1 : SceneManager.ActiveScene.buildIndex; }
        }

        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= EngineHost.sSceneOrder.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            SceneManager.Request(EngineHost.sSceneOrder[index], LoadSceneMode.Single);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return SceneManager.Request(levelName, LoadSceneMode.Single);
        }

        /// <summary>Nothing is rendered, so the screenshot is only announced.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            Console.WriteLine("[screenshot] " + filename);
        }
    }
}
