/*
 * Describes one unlockable car by model name and unlock price, together with colour materials that
 * are each unlockable on their own. Serialized materials are wrapped in CarMaterial objects whose
 * item ids are prefixed "cars." + modelName + ".colors.". The wrappers are built on enable and
 * dropped on disable, and the lookup methods call OnEnable to rebuild them on demand.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;


/// <summary>
/// A car info. All stats are placed in a CarModel instead.
/// This only specifies the model prefab and unlocking
/// metadata.
/// </summary>
public class UnlockableCarInfo : ScriptableObject, IUnlockable
{
    [Serializable]
    public class SerializedCarMaterial
    {
        public string key;
        public int price;

        public Texture texture;
        public Color primaryColor = new Color(1f, 1f, 1f, 1f);
        public Color secondaryColor = new Color(1f, 1f, 1f, 1f);
    }

    public class CarMaterial : IUnlockable
    {
        private string mItemIdPrefix;

        public CarMaterial(string itemIdPrefix, SerializedCarMaterial material) {
            mItemIdPrefix = itemIdPrefix;
            this.material = material;
        }

        /// <summary>
        /// Example: prefix "cars.Rally.colors." and key "red" give "cars.Rally.colors.red".
        /// </summary>
        public string itemId { get { return mItemIdPrefix + key; } }
        public string key { get { return material.key; } }
        public int price { get { return material.price; } }

        public SerializedCarMaterial material { get; private set; }
    }


    public static readonly string ksItemIdPrefix = "cars.";

	[EasyEditor.Inspector(group="Basic Settings")]
	public string modelName;
    public int unlockPrice;
    public bool blackOut;

    [FormerlySerializedAs("materials")]
    [EasyEditor.Inspector(group="Materials")]
    [SerializeField]
    private SerializedCarMaterial[] m_SerializedMaterials;

    private CarMaterial[] mMaterials;
    public CarMaterial[] materials { get { return mMaterials; } }



    private void OnEnable() {
        // The guard makes repeated calls cheap, which lets the lookups call OnEnable freely. If no
        // serialized materials exist, mMaterials stays null.
        if(mMaterials != null) return;
        var colorGroupKey = ksItemIdPrefix + modelName + ".colors.";
        if(m_SerializedMaterials != null) {
            mMaterials = m_SerializedMaterials.Select(mat => new CarMaterial(colorGroupKey, mat)).ToArray();
        }
    }

    private void OnDisable() {
        mMaterials = null;
    }



    /// <summary>
    /// Returns the first material whose key matches exactly, or null for an empty key or no match.
    /// </summary>
    public CarMaterial GetMaterial(string key) {
        if(string.IsNullOrEmpty(key)) return null;
        OnEnable();
        for(int i = 0; i < mMaterials.Length; i++) {
            if(mMaterials[i].key == key) return mMaterials[i];
        }
        return null;
    }

    public CarMaterial GetMaterialOrDefault(string key) {
        OnEnable();
        var mat = GetMaterial(key);
        // For an unknown or empty key, falls back to the first material; returns null only when
        // the list is empty.
        if(mat == null && mMaterials.Length > 0) mat = mMaterials[0];
        return mat;
    }


    #region Type Database Implementation

    /// <summary>
    /// The car's own id is "cars." + modelName, for example "cars.Rally".
    /// </summary>
    public string itemId { get { return ksItemIdPrefix + key; } }
    public string key { get { return modelName; } }
	public int price { get { return unlockPrice; } }

	#endregion
}
