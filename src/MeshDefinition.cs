/*
 * Serializable description of a mesh with its materials and local position. It is used either to
 * build a new renderer object or to overwrite the mesh, materials and local pose of an existing
 * one.
 */
using UnityEngine;

[System.Serializable]
public class MeshDefinition {
    public Mesh mesh;
    public Material[] materials;
    public Vector3 position = Vector3.zero;
    
    public MeshDefinition() {}
    
    public MeshDefinition(Mesh mesh, Material[] materials)
    {
        this.mesh = mesh;
        this.materials = materials;
    }
    
    /// <summary>
    /// Creates an object named after the mesh, assigns the shared materials and mesh, and turns off
    /// shadow receiving. It is parented without keeping its world pose, so position is relative to
    /// the parent, or to the scene root when parent is null.
    /// </summary>
    public Transform SpawnObject(Transform parent = null)
    {
        GameObject obj = new GameObject(mesh.name);
        MeshRenderer renderer= obj.AddComponent<MeshRenderer>();
        renderer.sharedMaterials = materials;
        renderer.receiveShadows = false;
        MeshFilter filter = obj.AddComponent<MeshFilter>();
        filter.sharedMesh = mesh;
        
        Transform t = obj.transform;
        t.SetParent(parent, false);
        t.localPosition = position;
        t.localRotation = Quaternion.identity;
        
        return t;
    }
    
    public void ReplaceObject(GameObject obj)
    {
        // Reuses the existing renderer and filter, adding them when absent; unlike SpawnObject,
        // this leaves shadow receiving and the parent unchanged.
        MeshRenderer renderer= obj.GetComponent<MeshRenderer>();
        if(renderer == null)
            renderer = obj.AddComponent<MeshRenderer>();
        renderer.sharedMaterials = materials;
        
        MeshFilter filter = obj.GetComponent<MeshFilter>();
        if(filter == null)
            filter = obj.AddComponent<MeshFilter>();
        filter.sharedMesh = mesh;
        
        obj.transform.localPosition = position;
        obj.transform.localRotation = Quaternion.identity;
    }
    
    /// <summary>
    /// Changes Standard-shaded materials in place, so every renderer sharing them is affected. Pure
    /// white ones get Mobile/Diffuse and others get Legacy Shaders/Diffuse. Nothing changes when
    /// Standard or Mobile/Diffuse cannot be found.
    /// </summary>
    public void ReplaceStandardShader()
    {
        Shader standard = Shader.Find("Standard");
        Shader legacyDiffuse = Shader.Find("Legacy Shaders/Diffuse");
        Shader mobileDiffuse = Shader.Find("Mobile/Diffuse");
                
        if(standard == null || mobileDiffuse == null)
            return;
        
        foreach(Material material in materials)
        {
            if(material.shader == standard)
            {
                if(material.color == Color.white)
                {
                    material.shader = mobileDiffuse;
                }
                else
                {
                    material.shader = legacyDiffuse;
                }
            }
        }
    }
}
