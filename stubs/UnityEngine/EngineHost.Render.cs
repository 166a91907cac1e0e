// Stand-in for the part of Unity's rendering that scripts see: each frame, OnWillRenderObject on the objects a camera sees.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// After LateUpdate: every enabled renderer on an active object that an enabled camera sees gets
        /// OnWillRenderObject, once per camera that sees it. Seen means a corner of its mesh's bounds (its position when
        /// it has no mesh) lies in front of the camera, before the far plane and within the view.
        /// </summary>
        static void Render()
        {
            Camera[] cameras = Camera.allCameras;
            if (cameras.Length == 0)
                return;
            foreach (Component c in new List<Component>(LiveComponents(typeof(Renderer))))
            {
                Renderer renderer = (Renderer)c;
                GameObject go = renderer.gameObject;
                if (renderer.m_Destroyed || !renderer.enabled || !go.activeInHierarchy || !Listens(go))
                    continue;
                foreach (Camera camera in cameras)
                {
                    if (Sees(camera, renderer))
                        go.SendMessage("OnWillRenderObject", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>Whether a script on the object has OnWillRenderObject.</summary>
        static bool Listens(GameObject go)
        {
            foreach (Component c in go.m_Components)
            {
                if (c is MonoBehaviour && FindMessage(c.GetType(), Messages(c.GetType()), "OnWillRenderObject") != null)
                    return true;
            }
            return false;
        }

        static bool Sees(Camera camera, Renderer renderer)
        {
            Transform t = renderer.transform;
            MeshFilter filter = renderer.GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            if (mesh == null)
                return InView(camera, t.position);
            Bounds b = mesh.bounds;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z);
                if (InView(camera, t.TransformPoint(corner)))
                    return true;
            }
            return false;
        }

        static bool InView(Camera camera, Vector3 point)
        {
            Vector3 v = camera.WorldToViewportPoint(point);
            return v.z >= camera.nearClipPlane && v.z <= camera.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }
    }
}
