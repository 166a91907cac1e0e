/*
 * Only on Apple TV, moves this element's anchors to one point near a chosen corner of its parent,
 * with isTop and isLeft picking the corner. On other platforms, or without a RectTransform, Start
 * leaves the authored layout alone.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For ATV, this script reposition the corners of the canvas
/// to the borders of the screen.
/// </summary>
public class ATVBorderManager : MonoBehaviour
{
    /// <summary>
    /// isTop and isLeft work as a pair: isTop true with isLeft false selects top-right, and both
    /// false selects bottom-left.
    /// </summary>
    public bool isTop;
    public bool isLeft;

    void Start()
    {
        if (!GamePlatform.isAppleTV)
        {
            return;
        }

        RectTransform rect = GetComponent<RectTransform>();

        if (rect == null)
        {
            return;
        }

        // Rework anchors
        float sideMargin;
        // Anchor values are fractions of the parent rect from 0 to 1, so these insets scale with
        // the canvas size.
        float topMargin = 0.05555555556f;

        sideMargin = 0.046875f;


        if (isLeft)
        {
            if (isTop) //top-left
            {
                // Setting anchorMin equal to anchorMax pins the element to a point, here about
                // (0.047, 0.944), so it does not stretch.
                rect.anchorMin = new Vector2(sideMargin, 1 - topMargin);
                rect.anchorMax = new Vector2(sideMargin, 1 - topMargin);
            }
            else
            {
                // Bottom-left: the y anchor is measured up from the bottom edge, giving (0.047,
                // 0.056).
                rect.anchorMin = new Vector2(sideMargin, topMargin);
                rect.anchorMax = new Vector2(sideMargin, topMargin);
            }
        }
        else
        {
            if (isTop) //top-right
            {
                rect.anchorMin = new Vector2(1 - sideMargin, 1 - topMargin);
                rect.anchorMax = new Vector2(1 - sideMargin, 1 - topMargin);
            }
            else
            {
                rect.anchorMin = new Vector2(1 - sideMargin, topMargin);
                rect.anchorMax = new Vector2(1 - sideMargin, topMargin);
            }
        }
    }
}
