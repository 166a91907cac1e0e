using UnityEngine;

namespace Host
{
    /// <summary>
    /// The host's stand-ins for what a player sees of the garage's blank art: a car's paint is a texture named
    /// "Model_key" (Assets.kPaints), so a label on the car shows the name of the texture its body is painted with.
    /// </summary>
    public static class GarageParts
    {
        /// <summary>Adds the paint label under the car's mesh, beside the number plate.</summary>
        public static void AddPaintPlate(Transform mesh, Renderer body, Vector3 position)
        {
            GameObject label = Make.Object("Paint", mesh, typeof(TextMesh), typeof(PaintPlate));
            label.transform.localPosition = position;
            label.GetComponent<PaintPlate>().Set("body", body).Set("label", label.GetComponent<TextMesh>());
        }
    }

    /// <summary>Shows the name of the texture the body's paint carries (empty while it carries none).</summary>
    public class PaintPlate : MonoBehaviour
    {
        public Renderer body;
        public TextMesh label;

        void LateUpdate()
        {
            Material paint = body.sharedMaterials[0];
            label.text = paint != null && paint.mainTexture != null ? paint.mainTexture.name : "";
        }
    }
}
