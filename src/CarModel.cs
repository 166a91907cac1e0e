/*
 * Holds the configuration asset for one car model: which child transforms of the model root are
 * the body and each wheel pair, the physics and collision values, the materials, and the detected
 * model type. Setting a new root through _SetModelRoot resets the part names to defaults, sizes
 * the wheel list through PrepareWheels and classifies the model as textured or vertex-colored from
 * its materials. GetTransform, GetAxleCenter and MeshDirection resolve the stored names beneath
 * the root. VerifyModel combines these lookups to report missing parts, swapped wheels, reversed
 * axle order and unassigned wheel meshes.
 */
using UnityEngine;
using System.Collections.Generic;
using EasyEditor;

/// <summary>
/// This is the main configuration file for car models.
/// 
/// All car models must have the following mesh structure:
/// 
/// |- Model Base (transform) ---- holds the Model
///     |- Model (transform) ---- Reference for the Main Model instance. Everything must be put beneath this transform.
/// </summary>
public class CarModel : ScriptableObject
{
    /// <summary>
    /// Root of the model instance; every part name below is looked up with Transform.Find relative
    /// to this object.
    /// </summary>
    [SerializeField][ReadOnly()][Inspector(group="Model")] GameObject               m_Model;
    [SerializeField] WidthRelation m_WidthRelativeTo;
    [SerializeField] float          m_AngularDrag;
    [SerializeField] bool           m_AxleCapsules;
    [SerializeField] bool           m_DetachableWheels;
    [SerializeField] MeshStripSettings m_StripMesh;

    [SerializeField] [HideInInspector] string m_Body;
    /// <summary>
    /// MeshDirection treats the first entry as the front axle and the last entry as the rear one,
    /// so the order of pairs matters.
    /// </summary>
    [SerializeField] [HideInInspector] WheelPair[] m_Wheels;

    [SerializeField] [Inspector(group="Properties")] public AudioClip     engineSound;
    [Range(0f, 1f)]
    [SerializeField] public float engineVolume = 1f;
    
    [SerializeField] [HideInInspector] CarMesh      m_CarMesh;
    [SerializeField] [HideInInspector] CarPrefabTemplate m_PrefabTemplate;
    [SerializeField] [HideInInspector] string[]     m_TemplateMeshes;
    [SerializeField] CarModelType m_ModelType;

    [SerializeField] [Inspector(group="Materials")] Material[] m_MainMaterials;
    [SerializeField] [Visibility("m_WheelsReplacable", false)] Material[] m_WheelMaterials;
    /// <summary>
    /// When false and there are two or more main materials, WheelMaterial returns the first main
    /// material instead of the wheel materials.
    /// </summary>
    [SerializeField] bool                       m_WheelsReplacable;

    /// <summary>
    /// Car width as a fraction of the lane width; Width multiplies it by m_Globals.laneWidth.
    /// </summary>
    [SerializeField] [Inspector(group="General")]   float m_Width               = 0.5f;
    [SerializeField] [Inspector(group="Physics")]   float m_Mass                = 1000f;
    [SerializeField] float m_Drag                = 0.05f;
    [SerializeField] [Inspector(group="Collision")] float m_AxleScale           = 0.9f;
    

    [SerializeField] [HideInInspector] CarGlobals m_CarGlobals;

    /// <summary>
    /// Resizes m_Wheels to numPairs, keeping existing pairs by index, and leaves no null entries.
    /// Counts below two are ignored. Going between two and three pairs keeps the last pair as the
    /// rear axle: [F,B] becomes [F,new,B], and [F,M,B] becomes [F,B].
    /// </summary>
    public void PrepareWheels(int numPairs)
    {
        if ( numPairs < 2 ) return;
        
        int originalLength = 0;
        if ( m_Wheels != null ) originalLength = m_Wheels.Length;

        // Shrinking from three to two pairs: the rear pair is moved into slot 1 before the
        // truncation below drops slot 2.
        if ( ( numPairs == 2 ) && ( originalLength == 3 ) )
        {
            m_Wheels[ 1 ] = m_Wheels[ 2 ];
        }
        
        // Other size changes copy entries by index, so growing leaves trailing nulls and shrinking
        // drops the tail.
        if ( m_Wheels == null || m_Wheels.Length != numPairs)
        {
            WheelPair[] arr = new WheelPair[numPairs];

            if ( m_Wheels != null )
            {
                for(int i=0; i<m_Wheels.Length; i++)
                {
                    if(i < arr.Length)
                        arr[i] = m_Wheels[i];
                }
            }
            
            m_Wheels = arr;
        }

        // Growing from two to three pairs: the copied rear pair sits in slot 1, so it moves to
        // slot 2 and slot 1 is cleared for a fresh middle pair.
        if ( ( numPairs == 3 ) && ( originalLength == 2 ) )
        {
            m_Wheels[ 2 ] = m_Wheels[ 1 ];
            m_Wheels[ 1 ] = null;
        }
        
        for(int i=0; i<m_Wheels.Length; i++)
        {
            // Create wheel pairs on the fly so we don't have to handle null values anywhere else
            if ( m_Wheels[ i ] == null )
            {
                m_Wheels[ i ] = new WheelPair();
            }
        }
    }

    /// <summary>
    /// Sets m_ModelType to Textured if any renderer under the model has a shared material with a
    /// main texture, and to VertexColored otherwise; with no model the type is left unchanged. The
    /// break leaves only the inner loop, which does not change the result.
    /// </summary>
    private void PickModelTypeFromModel()
    {
        if(m_Model == null)
            return;
        
        bool hasSomeTexture = false;
        
        MeshRenderer[] renderers = m_Model.GetComponentsInChildren< MeshRenderer >();
        foreach(MeshRenderer r in renderers)
        {
            foreach(Material m in r.sharedMaterials)
            {
                if(m != null && m.mainTexture != null)
                {
                    hasSomeTexture = true;
                    break;
                }
            }
        }
        
        m_ModelType = hasSomeTexture ? CarModelType.Textured : CarModelType.VertexColored;
    }

    /// <summary>
    /// Assigning the same root does nothing and keeps the part names. A different root resets the
    /// body name, replaces the wheel list with two pairs using the default wheel names, and then
    /// reclassifies the model.
    /// </summary>
    public void _SetModelRoot(GameObject model)
    {
        if(m_Model == model)
            return;
        
        m_Model = model;
        
        m_Body = "Body";
        
        // Nulling the array first makes PrepareWheels build a fresh two-entry array instead of
        // keeping the old pairs.
        m_Wheels = null;
        PrepareWheels(2);
        
        m_Wheels[ 0 ].left = "WheelFL";
        m_Wheels[ 0 ].right = "WheelFR";
        m_Wheels[ 1 ].left = "WheelBL";
        m_Wheels[ 1 ].right = "WheelBR";

        PickModelTypeFromModel();
    }

    public void _SetCarMesh(CarMesh mesh)
    {
        m_CarMesh = mesh;
    }

    public GameObject ModelRoot {
        get{
            return m_Model;
        }
    }

    /// <summary>
    /// Convienience method for quick access to the root transform.
    /// </summary>
    public Transform RootTransform {
        get{
            if(m_Model == null)
                return null;
            return m_Model.GetComponent< Transform >();
        }
    }

    public WidthRelation WidthRelativeTo {
        get {
            return m_WidthRelativeTo;
        }
    }

    /// <summary>
    /// World width; for example, a lane width of 3.65 and an m_Width of 0.5 give 1.825.
    /// </summary>
    public float Width {
        get {
            return m_Globals.laneWidth * m_Width;
        }
    }

    public float Mass {
        get {
            return m_Mass;
        }
    }

    public float Drag {
        get {
            return m_Drag;
        }
    }

    public float AngularDrag {
        get {
            return m_AngularDrag;
        }
    }

    public string Body {
        get {
            return m_Body;
        }
        set {
            m_Body = value;
        }
    }

    /// <summary>
    /// Returns all wheel names to be found beneath model.
    /// </summary>
    public WheelPair[] Wheels {
        get {
            return m_Wheels;
        }
    }

    public CarMesh Mesh {
        get {
            return m_CarMesh;
        }
    }

    public CarModelType ModelType {
        get {
            return m_ModelType;
        }
    }

    public Material MainMaterial {
        get {
            return (m_MainMaterials != null && m_MainMaterials.Length > 0) ? m_MainMaterials[0] : null;
        }
    }
    
    // !!! WARNING: Might modify the underlying array! Make a deep copy if needed!
    public Material[] MainMaterials {
        get {
            return m_MainMaterials;
        }
    }

    /// <summary>
    /// Returns the main wheel material.
    /// 
    /// Use this instead of WheelMaterials, if you just want to have one material.
    /// Will automatically do the right thing.
    /// </summary>
    public Material WheelMaterial {
        // ApplyMainMaterialsToWheels needs at least two main materials, so a single main material
        // never redirects the wheels. Otherwise the result is the first wheel material, or null
        // when there are none.
        get {
            var mainMaterial = MainMaterial;
            
            if(ApplyMainMaterialsToWheels && mainMaterial != null)
            {
                return mainMaterial;
            }
            
            return (m_WheelMaterials != null && m_WheelMaterials.Length > 0) ? m_WheelMaterials[0] : null;
        }
    }

    // !!! WARNING: Might modify the underlying array! Make a deep copy if needed!
    public Material[] WheelMaterials {
        get {
            return m_WheelMaterials;
        }
    }

    public bool ApplyMainMaterialsToWheels {
        get {
            return !m_WheelsReplacable && (m_MainMaterials != null && m_MainMaterials.Length > 1);
        }
    }

    public bool AxleCapsules {
        get {
            return m_AxleCapsules;
        }
    }

    public float AxleScale {
        get {
            return m_AxleScale;
        }
    }

    public bool DetachableWheels {
        get {
            return m_DetachableWheels;
        }
    }

    public MeshStripSettings StripMesh {
        get {
            return m_StripMesh;
        }
    }

    public Globals ModelGlobals {
        get {
            return m_Globals;
        }
    }

    [SerializeField] [HideInInspector] Globals m_Globals;
    
    #region Helper classes
    
    [System.Serializable]
    public class Globals
    {
        public float laneWidth;
    }
    
    [System.Serializable]
    public class WheelPair
    {
        public string left;
        public string right;
        public float radius;
    }

    [System.Serializable]
    public class MeshStripSettings
    {
        public bool stripFront;
        public bool stripBack;
    }
    #endregion

    public enum CarModelType
    {
        Textured,
        VertexColored
    }
    
    public enum WidthRelation
    {
        WheelBase,
        ModelBounds
    }

    public int NumAxles {
        get{
            return m_Wheels.Length;
        }
    }
    
    /// <summary>
    /// Lazily stores an empty array in place of null, so callers never receive null.
    /// </summary>
    public string[] TemplateMeshes {
        get {
            if ( m_TemplateMeshes == null )
                m_TemplateMeshes = new string[ 0 ];
            
            return m_TemplateMeshes;
        }
        
        set {
            m_TemplateMeshes = value;
        }
    }

    public CarPrefabTemplate PrefabTemplate {
        get{
            return m_PrefabTemplate;
        }
        set {
            m_PrefabTemplate = value;
        }
    }

    public CarGlobals CarGlobals {
        get {
            return m_CarGlobals;
        }
    }
    
    /// <summary>
    /// Returns null for a null or empty name or a missing root; otherwise uses Transform.Find
    /// relative to the root, so names may be child paths separated by slashes.
    /// </summary>
    public Transform GetTransform(string name)
    {
        if(string.IsNullOrEmpty(name) || RootTransform == null)
            return null;
        return RootTransform.Find(name);
    }
    
    //Same as get transform. Used for verification purposes
    public Transform AssertTransform(string name)
    {
        Transform result = GetTransform(name);
        
        return result;
    }
    
    /// <summary>
    /// Midpoint of the pair's two wheel positions in world space; for example, wheels at x -0.8 and
    /// x 0.8 give x 0.
    /// </summary>
    public Vector3 GetAxleCenter(int index)
    {
        WheelPair p = Wheels[index];
        
        Transform left = AssertTransform(p.left);
        Transform right = AssertTransform(p.right);
        
        Vector3 posLeft = left.position;
        Vector3 posRight = right.position;
        
        return (posLeft + posRight) * 0.5f;
    }
    
    /// <summary>
    /// Returns 1 when the vector from the last pair's center to the first pair's center points
    /// along world +Z, and -1 when it points against it. Returns 0 when there are fewer than two
    /// pairs or any of the four wheels cannot be found. Mathf.Sign yields 1 for a zero dot product,
    /// so a sideways axis counts as forward.
    /// </summary>
    public float MeshDirection
    {
        get{
            int lastIndex = Wheels.Length;
            
            if(lastIndex < 2)
                return 0f;
            
            Transform fl = GetTransform(Wheels[0].left);
            Transform fr = GetTransform(Wheels[0].right);
            
            Transform bl = GetTransform(Wheels[lastIndex-1].left);
            Transform br = GetTransform(Wheels[lastIndex-1].right);
            
            if(fl == null || fr == null || br == null || bl == null)
                return 0f;
            
            Vector3 frontCenter = (fl.position + fr.position) * 0.5f;
            Vector3 backCenter = (br.position + bl.position) * 0.5f;
            
            float direction = Mathf.Sign(Vector3.Dot((frontCenter - backCenter).normalized, Vector3.forward));
            
            return direction;
        }
    }
    
    /// <summary>
    /// Appends problems to both lists and returns true when errors is empty afterwards, including
    /// any entries it already held. Every pair name is added to found before lookup, so the final
    /// root scan never flags an assigned name, even one that is missing.
    /// </summary>
    public bool VerifyModel(List<string> errors, List<string> warnings)
    {
        if(GetTransform(Body) == null)
        {
            errors.Add("body missing");
        }
        
        List<string> found = new List<string>();
        Vector3[] centers = new Vector3[Wheels.Length];
        float expectedModelDir = MeshDirection;

        
        // Fewer than two pairs counts as missing wheels. Once this flag is set, the axle order
        // check is skipped for all later pairs.
        bool wheelsMissing = Wheels.Length < 2;
        
        for(int i=0; i<Wheels.Length; i++)
        {
            WheelPair p = Wheels[ i ];
            
            found.Add(p.left);
            found.Add(p.right);
            
            Transform left = GetTransform(p.left);
            Transform right = GetTransform(p.right);

            if(left == null)
            {
                wheelsMissing = true;
                continue;
            }
            if(right == null)
            {
                wheelsMissing = true;
                continue;
            }

            Vector3 posRight = right.transform.position;
            Vector3 posLeft = left.transform.position;
            
            Vector3 translation = posLeft - posRight;
            Vector3 center = (posRight + posLeft) * 0.5f;
            
            centers[ i ] = center;
            
            // translation.x is left minus right. With expectedModelDir 1, left at x -0.8 and right
            // at 0.8 give sign -1 and product -1, so there is no warning; swapped names give +1
            // and a warning. When MeshDirection is 0 the product is 0 and this never warns.
            if(Mathf.Sign(translation.x) * expectedModelDir > 0.0f)
            {
                warnings.Add(string.Format("wheel mesh {0} and {1} might be misplaced", p.left, p.right));
            }
            
            if( ! wheelsMissing )
            {
                // From the third pair on, the step from the previous center is compared with the
                // step before it, and a negative dot means the centers turn back. For example, z
                // values 2, 0, 1 give steps -2 then +1 and a warning.
                if ( i > 1 )
                {
                    Vector3 dir1 = center - centers[ i - 1 ];
                    
                    if(Vector3.Dot(dir1.normalized, (centers[ i - 1 ]-centers[ i - 2 ]).normalized) < 0f)
                    {
                        warnings.Add(string.Format("axle {0}: axle order might be wrong", i));
                    }
                }
            }
        }

        if(wheelsMissing)
            errors.Add("one or more wheels missing");

        // Scan root objects for mesh that are not added to the list of wheels
        for(int i = 0; RootTransform != null && i < RootTransform.childCount; i ++)
        {
            Transform child = RootTransform.GetChild(i);
            // Only direct children of the root are scanned; the "wheel" match ignores case, but
            // the check against found is an exact comparison.
            if(child.name.ToLower().Contains("wheel") && !found.Contains(child.name))
            {
                warnings.Add("mesh not assigned: " + child.name);
            }
        }

        return errors.Count == 0;
    }
    
    void OnEnable()
    {
    }
}
