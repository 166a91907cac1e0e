using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collects vertices and quads, split into submeshes, and turns them into a Mesh. Quads take the two
/// vertices of the previous row (a, b) and the two of the next row (c, d), left to right, and face up
/// when rows run forward.
/// </summary>
public class MeshBuilder
{
	private bool mWithUvs;
	private List<Vector3> mVertices = new List<Vector3>();
	private List<Vector2> mUvs = new List<Vector2>();
	private List<int>[] mTriangles;
	private int mSubmesh;

	/// <param name="withUvs">Whether the mesh gets texture coordinates; vertices added without one get (0, 0).</param>
	/// <param name="numSubmeshes">Number of submeshes; SwitchSubmesh selects one, 0 at first.</param>
	public MeshBuilder(bool withUvs, int numSubmeshes)
	{
		mWithUvs = withUvs;
		mTriangles = new List<int>[numSubmeshes];
		for (int i = 0; i < numSubmeshes; i++)
			mTriangles[i] = new List<int>();
	}

	/// <summary>
	/// Returns the index of the new vertex.
	/// </summary>
	public int AddVertex(Vector3 position)
	{
		return AddVertex(position, Vector2.zero);
	}

	public int AddVertex(Vector3 position, Vector2 uv)
	{
		mVertices.Add(position);
		mUvs.Add(uv);
		return mVertices.Count - 1;
	}

	public void SwitchSubmesh(int submesh)
	{
		mSubmesh = submesh;
	}

	public void AddQuad(int a, int b, int c, int d)
	{
		List<int> triangles = mTriangles[mSubmesh];
		// Clockwise seen from above, which Unity treats as the front.
		triangles.Add(a);
		triangles.Add(c);
		triangles.Add(b);
		triangles.Add(b);
		triangles.Add(c);
		triangles.Add(d);
	}

	public Mesh GenerateMesh(string name)
	{
		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = mVertices.ToArray();
		if (mWithUvs)
			mesh.uv = mUvs.ToArray();
		mesh.subMeshCount = mTriangles.Length;
		for (int i = 0; i < mTriangles.Length; i++)
			mesh.SetTriangles(mTriangles[i].ToArray(), i);
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}
}
