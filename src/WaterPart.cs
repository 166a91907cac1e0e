/*
 * Reports each render of this object to the water controller and surface.
 */
using UnityEngine;

public class WaterPart : MonoBehaviour
{
	public WaterSurface waterSurface;
	
	void OnWillRenderObject()
	{
		WaterController.FlagPartVisible();
		
		if (waterSurface != null)
		{
			waterSurface.ActivateByPart(this);
		}
	}
}
