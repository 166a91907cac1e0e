/*
 * Car prefab collection that rejects prefabs carrying a PlayerCar and names each entry by its
 * carInfo name.
 */
using UnityEngine;

[CreateAssetMenu]
public class CarPrefabCollection : PrefabCollectionImpl<Car>
{
	public override bool VerifyObject (Component obj)
	{
		return base.VerifyObject( obj ) && obj.GetComponent<PlayerCar>() == null;
	}
	
	public override string GetObjectName (Component obj)
	{
		return ((Car)obj).carInfo.name;
	}
}
