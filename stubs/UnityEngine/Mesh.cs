// Stand-in for UnityEngine's Mesh and MeshFilter: vertices, uvs, triangles per submesh, computed normals and bounds; the filter that holds a mesh.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];
        Vector3[] mNormals = new Vector3[0];
        readonly List<int[]> mSubMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Bounds bounds { get; set; }

        /// <summary>Growing adds empty submeshes; shrinking drops the last ones.</summary>
        public int subMeshCount
        {
            get { return mSubMeshes.Count; }
            set
            {
                while (mSubMeshes.Count < value)
                    mSubMeshes.Add(new int[0]);
                if (mSubMeshes.Count > value)
                    mSubMeshes.RemoveRange(value, mSubMeshes.Count - value);
            }
        }

        /// <summary>Index triples into vertices, for one submesh.</summary>
        public void SetTriangles(int[] triangles, int submesh)
        {
            mSubMeshes[submesh] = (int[])triangles.Clone();
        }

        /// <summary>Each vertex's normal: the sum of the (area-weighted) normals of the triangles using it, normalized.</summary>
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[mVertices.Length];
            foreach (int[] triangles in mSubMeshes)
            {
                for (int i = 0; i + 2 < triangles.Length; i += 3)
                {
                    int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                    Vector3 face = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
                    sums[a] += face;
                    sums[b] += face;
                    sums[c] += face;
                }
            }
            for (int i = 0; i < sums.Length; i++)
                sums[i] = sums[i].normalized;
            mNormals = sums;
        }

        /// <summary>The box around all vertices (empty at the origin when there are none).</summary>
        public void RecalculateBounds()
        {
            if (mVertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = mVertices[0], max = mVertices[0];
            foreach (Vector3 v in mVertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>Unity hands out a copy of the shared mesh here; nothing edits meshes after building them, so the shared one serves.</summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }
}
