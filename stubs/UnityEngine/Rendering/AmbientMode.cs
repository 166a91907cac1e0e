// Stand-in for UnityEngine.Rendering's AmbientMode enum.
namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Flat = 3 }
}
