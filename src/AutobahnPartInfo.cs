/*
 * Holds per-prefab road part settings set on a component. It also defines a value struct that
 * copies just the layout fields from that component or from a RoadSystem.RoadPartInfo.
 */
using UnityEngine;

public class AutobahnPartInfo : MonoBehaviour {

	public bool curved = false;
	public float curveDegree = 0;
	public float centerHeight = 0.75f;
	public float length = 15;
	public bool isOpen = false;
	
	public float rot = 0;
	public float posExtra = 0;
	
	public bool bridge = false;
	public int bridgeGroup = -1;
	
}

public struct AutobahnPartSpawnInfo
{
    // Variables
    public bool curved;
    public float curveDegree;
    public float length;

    public float rot;
    public float posExtra;

    public bool bridge;
    public int bridgeGroup;

    // Constructor

    public AutobahnPartSpawnInfo(AutobahnPartInfo info)
    {
        // centerHeight and isOpen are not carried over.
        curved = info.curved;
        curveDegree = info.curveDegree;

        length = info.length;

        rot = info.rot;
        posExtra = info.posExtra;

        bridge = info.bridge;
        bridgeGroup = info.bridgeGroup;
    }

    public AutobahnPartSpawnInfo(RoadSystem.RoadPartInfo part)
    {
        curved = part.curved;
        // Straight parts always get curveDegree 0.
        curveDegree = part.curved ? part.curveDegree : 0;

        length = part.length;

        // RoadPartInfo gives no rotation, extra offset or bridge data, so these are zeroed;
        // bridgeGroup becomes 0 here, while the component's default is -1.
        rot = 0;
        posExtra = 0;

        bridge = false;
        bridgeGroup = 0;
    }
}
