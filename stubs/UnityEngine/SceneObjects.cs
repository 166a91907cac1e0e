// Stand-in for UnityEngine's Light, Terrain and StaticBatchingUtility: plain holders, with no rendering behind them.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public sealed class Terrain : Behaviour
    {
    }

    public static class StaticBatchingUtility
    {
        /// <summary>Merges meshes for drawing; with nothing drawn, the objects stay as they are.</summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
    }
}
