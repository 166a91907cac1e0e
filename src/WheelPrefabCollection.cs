/*
 * Wheel mesh collection that accepts only entries with info set and names them by info.modelName.
 */
using UnityEngine;

[CreateAssetMenu]
public class WheelPrefabCollection : PrefabCollectionImpl<WheelMesh>
{
	public override bool VerifyObject (Component obj)
	{
		return base.VerifyObject( obj ) && ((WheelMesh)obj).info != null;
	}
	
	public override string GetObjectName (Component obj)
	{
		return ((WheelMesh)obj).info.modelName;
	}
}
