/*
 * Makes this UI element's horizontal anchored position follow the parent's offset from
 * parentBaseX, or mirror it when direction is negative.
 */
using UnityEngine;

public class MirrorParentMove : MonoBehaviour
{
    public RectTransform parent;
    public float parentBaseX = 0.0f;
    public float direction = 1.0f;

	void LateUpdate ()
    {
        RectTransform rTransform = this.GetComponent<RectTransform>();
        Vector2 pos = rTransform.anchoredPosition;
        pos.x = (parent.anchoredPosition.x - parentBaseX) * direction;
        rTransform.anchoredPosition = pos;
	}
}
