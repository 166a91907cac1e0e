// Stand-in for UnityEngine's LayerMask: layer names and bit masks.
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

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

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

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? msNames[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
