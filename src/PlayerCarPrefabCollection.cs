/*
 * Player car prefab collection keyed by unlockable model name; it spawns clones with a default
 * fallback and builds paint materials.
 */
using UnityEngine;

[CreateAssetMenu]
public class PlayerCarPrefabCollection : PrefabCollectionImpl<PlayerCar>
{
	[SerializeField] Material m_DefaultMaterial;
	
	public override string GetObjectName (Component obj)
	{
		return ((PlayerCar)obj).unlockable.modelName;
	}

	public PlayerCar SpawnCar(string modelName, Vector3 position, Quaternion rotation)
	{
		PlayerCar prefab = GetObject( modelName );
		if(prefab == null)
			prefab = DefaultObject;
		
		PlayerCar clone = Object.Instantiate( prefab, position, rotation );
		
		return clone;
	}

	/// <summary>
	/// Copies the default material and sets its main texture from the car material; returns null
	/// when either input is missing.
	/// </summary>
	public Material CreateMaterial (UnlockableCarInfo.CarMaterial carMaterial)
	{
		if(carMaterial == null || m_DefaultMaterial == null)
			return null;
		
		Material result = new Material( m_DefaultMaterial );
		result.mainTexture = carMaterial.material.texture;
		return result;
	}
}
