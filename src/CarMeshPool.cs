using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of bare car meshes (copies of a car prefab's meshTransform, without the car's physics), e.g.
/// the cars carried by a car transporter. Copies of each prefab are kept for reuse under the pool's
/// object. The scene's CarMeshPool is Instance; there is none without one in the scene.
/// </summary>
public class CarMeshPool : MonoBehaviour
{
	public class MeshInstance
	{
		public readonly Transform mesh;
		internal readonly Car prefab;

		internal MeshInstance(Car prefab, Transform mesh)
		{
			this.prefab = prefab;
			this.mesh = mesh;
		}
	}

	private static CarMeshPool msInstance;
	public static CarMeshPool Instance { get { return msInstance; } }

	private Dictionary<Car, Stack<MeshInstance>> mFree = new Dictionary<Car, Stack<MeshInstance>>();

	void Awake()
	{
		msInstance = this;
	}

	void OnDestroy()
	{
		if (msInstance == this)
			msInstance = null;
	}

	/// <summary>
	/// A mesh of the prefab's car at the given pose, active and unparented; null if the prefab has no mesh.
	/// </summary>
	public MeshInstance Spawn(Car prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab == null || prefab.meshTransform == null)
			return null;

		MeshInstance instance = null;
		Stack<MeshInstance> free;
		if (mFree.TryGetValue(prefab, out free))
		{
			// Meshes destroyed together with a former parent are skipped.
			while (instance == null && free.Count > 0)
			{
				instance = free.Pop();
				if (instance.mesh == null)
					instance = null;
			}
		}

		if (instance == null)
		{
			instance = new MeshInstance(prefab, Instantiate(prefab.meshTransform, position, rotation));
		}
		else
		{
			instance.mesh.parent = null;
			instance.mesh.position = position;
			instance.mesh.rotation = rotation;
			instance.mesh.gameObject.SetActive(true);
		}

		return instance;
	}

	/// <summary>
	/// Hides the mesh under the pool until it is spawned again.
	/// </summary>
	public void Despawn(MeshInstance instance)
	{
		if (instance == null || instance.mesh == null)
			return;

		instance.mesh.gameObject.SetActive(false);
		instance.mesh.SetParent(transform, false);

		Stack<MeshInstance> free;
		if (!mFree.TryGetValue(instance.prefab, out free))
		{
			free = new Stack<MeshInstance>();
			mFree[instance.prefab] = free;
		}
		free.Push(instance);
	}
}
