using UnityEngine;

[System.Serializable]
public class CatalogItem
{
    public string id;
}

/// <summary>
/// Holds no logic; only CatalogItem carries data here.
/// </summary>
public class StoreCatalog : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
