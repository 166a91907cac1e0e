// Stand-in for UnityEngine's LayerMask: layer numbers by name.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's built-in layers are named; a name never seen before is given the next free user layer from 8 on, so the
    /// game's own layer names resolve.
    /// </summary>
    public struct LayerMask
    {
        private static readonly string[] msNames = new string[32];
        private static readonly Dictionary<string, int> msLayers = new Dictionary<string, int>();

        static LayerMask()
        {
            Name(0, "Default");
            Name(1, "TransparentFX");
            Name(2, "Ignore Raycast");
            Name(4, "Water");
            Name(5, "UI");
        }

        private static void Name(int layer, string name)
        {
            msNames[layer] = name;
            msLayers[name] = layer;
        }

        /// <summary>The layer of a name; a new non-empty name takes the next free layer from 8 (-1 when all are taken).</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            if (msLayers.TryGetValue(layerName, out int layer)) return layer;
            for (int i = 8; i < 32; i++)
            {
                if (msNames[i] == null)
                {
                    Name(i, layerName);
                    return i;
                }
            }
            return -1;
        }
    }
}
