// Stand-in for UnityEngine's RectTransformUtility: screen positions of UI points.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Through the camera; with no camera (an overlay canvas) the world x, y already are pixels.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
                return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 screen = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(screen.x, screen.y);
        }
    }
}
