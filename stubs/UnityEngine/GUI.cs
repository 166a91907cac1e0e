// Stand-in for UnityEngine's immediate-mode GUI and Gizmos: drawing calls, with no screen to draw on.
namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>OnGUI labels are redrawn every frame and nothing here draws them, so they are not printed.</summary>
        public static void Label(Rect position, string text) { }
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
