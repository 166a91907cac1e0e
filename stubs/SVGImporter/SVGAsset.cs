// Stand-in for SVG Importer's SVGAsset: an imported vector graphic (a plain asset here).
using UnityEngine;

namespace SVGImporter
{
    public class SVGAsset : ScriptableObject
    {
    }
}
