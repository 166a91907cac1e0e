// Stand-in for UnityEngine's Resources: Load gives a blank asset of the asked type, named after the path, the same one each time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).FullName + ":" + path;
            if (sLoaded.TryGetValue(key, out Object found) && found != null)
                return (T)found;
            // Unity returns null when no asset exists at the path; here every path yields a new
            // blank asset.
            T asset = typeof(ScriptableObject).IsAssignableFrom(typeof(T))
                ? (T)(Object)ScriptableObject.CreateInstance(typeof(T))
                : (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            sLoaded[key] = asset;
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> kv in sLoaded)
            {
                if (ReferenceEquals(kv.Value, assetToUnload))
                {
                    sLoaded.Remove(kv.Key);
                    return;
                }
            }
        }
    }
}
