using UnityEngine;

namespace RoadSystem
{
  /// <summary>
  /// Pool of the WorldTileInstance objects that carry the spawned world tiles. Despawned instances get
  /// OnDespawned, which hands their clusters back to the tile.
  /// </summary>
  public class WorldTilePool : ObjectPool<WorldTilePool>
  {
    public static WorldTileInstance Spawn()
    {
      return Instance.SpawnObject() as WorldTileInstance;
    }

    protected override PoolableUnityObject CreateObjectInstance()
    {
      GameObject obj = new GameObject("WorldTileInstance");
      return obj.AddComponent<WorldTileInstance>();
    }
  }

}
