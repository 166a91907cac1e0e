/*
 * Asks Unity at Awake to keep this object across scene loads.
 */
using UnityEngine;


public class DontDestroyOnLoad : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
