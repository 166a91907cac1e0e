// Stand-in for SVG Importer's SVGImage: a UI graphic that holds the vector graphic it shows.
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    public class SVGImage : MaskableGraphic
    {
        [SerializeField] SVGAsset m_VectorGraphics;

        public SVGAsset vectorGraphics
        {
            get { return m_VectorGraphics; }
            set { m_VectorGraphics = value; }
        }
    }
}
