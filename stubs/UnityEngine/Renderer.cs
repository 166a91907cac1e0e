// Stand-in for UnityEngine's Renderer family (Renderer, MeshRenderer, SpriteRenderer): holders of materials and switches.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mSharedMaterials = new Material[0];
        bool mInstanced;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])mSharedMaterials.Clone(); }
            set { mSharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; mInstanced = false; }
        }

        /// <summary>The first material, copied for this renderer alone on first use (as Unity does).</summary>
        public Material material
        {
            get { InstanceMaterials(); return mSharedMaterials.Length > 0 ? mSharedMaterials[0] : null; }
            set
            {
                if (mSharedMaterials.Length == 0)
                    mSharedMaterials = new Material[1];
                mSharedMaterials[0] = value;
            }
        }

        /// <summary>All materials, copied for this renderer alone on first use.</summary>
        public Material[] materials
        {
            get { InstanceMaterials(); return (Material[])mSharedMaterials.Clone(); }
        }

        void InstanceMaterials()
        {
            if (mInstanced)
                return;
            for (int i = 0; i < mSharedMaterials.Length; i++)
            {
                if (mSharedMaterials[i] != null)
                {
                    Material copy = new Material(mSharedMaterials[i]);
                    copy.name = mSharedMaterials[i].name + " (Instance)";
                    mSharedMaterials[i] = copy;
                }
            }
            mInstanced = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
