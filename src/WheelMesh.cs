/*
 * Prefab recipe whose icon comes from its wheel info, or is null when no info is set.
 */
using UnityEngine;

public class WheelMesh : MonoBehaviour, IPrefabRecipe
{
    public WheelInfo info;

    public Sprite icon
    {
        get
        {
            if ( info == null )
            {
                return null;
            }
            return info.icon;
        }
    }
}
