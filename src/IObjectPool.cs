/*
 * Pool contract that despawns either one PoolableUnityObject or everything at once.
 */
using UnityEngine;

public interface IObjectPool
{
	void DespawnObject( PoolableUnityObject obj );

	void DespawnAll();
}
