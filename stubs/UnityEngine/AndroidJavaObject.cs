// Stand-in for UnityEngine's AndroidJavaObject: an inert handle (src names it only for Android builds).
namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        public void Dispose() { }
    }
}
