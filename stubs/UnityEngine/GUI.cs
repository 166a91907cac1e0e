// Stand-in for UnityEngine's immediate-mode GUI and Gizmos: OnGUI labels print when their text changes; gizmos draw nothing.
namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>The script whose OnGUI is running, and the text each of its labels (by position) showed last.</summary>
        static Component msOwner;
        static readonly System.Collections.Generic.Dictionary<(Component, float, float), string> msShown =
            new System.Collections.Generic.Dictionary<(Component, float, float), string>();

        /// <summary>Runs one script's OnGUI (the frame loop calls it after LateUpdate).</summary>
        internal static void Draw(Component owner, System.Reflection.MethodInfo onGUI)
        {
            msOwner = owner;
            try
            {
                EngineHost.Call(owner, onGUI);
            }
            finally
            {
                msOwner = null;
            }
        }

        /// <summary>OnGUI draws its labels every frame: one prints (as its script's label) when its text differs from the last frame's.</summary>
        public static void Label(Rect position, string text)
        {
            if ((object)msOwner == null)
                return;
            var key = (msOwner, position.x, position.y);
            string last;
            if (msShown.TryGetValue(key, out last) && last == text)
                return;
            msShown[key] = text;
            EngineHost.ShowLabel(msOwner, text);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        // Editor-only drawing aids: nothing draws them.
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
