/*
 * Sets the SVG image to enabledGraphic for true and disabledGraphic for false; does nothing
 * without an SVG image.
 */
using UnityEngine;

public class ToggleSvgImage : MonoBehaviour {
    public SVGImporter.SVGImage svgImage;
    public SVGImporter.SVGAsset enabledGraphic;
    public SVGImporter.SVGAsset disabledGraphic;

    public void SwapGraphic (bool enabled) {
        if (svgImage != null) {
            svgImage.vectorGraphics = (!enabled) ? disabledGraphic : enabledGraphic;
        }
    }
}
