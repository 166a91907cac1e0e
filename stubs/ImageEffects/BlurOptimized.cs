// Stand-in for Unity Standard Assets' BlurOptimized camera effect: holds its blur size (nothing is rendered).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize = 3f;
    }
}
