/*
 * Keeps this UI element over the screen position of a world transform plus an offset. Each late
 * frame it turns the camera's viewport point into units of the parent rect.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class AlignWithWorldTransform : MonoBehaviour
{
#region Attributes
	
	private RectTransform mRectTransform;

	public Camera worldCamera;
	public Transform worldTransform;
	public Vector3 offset;

#endregion Attributes
	
#region Methods
	
	void Awake()
	{
		mRectTransform = GetComponent<RectTransform>();
	}
	
	void LateUpdate()
	{
		if (worldTransform == null) return;
		
		Camera cam = worldCamera;
		if (cam == null) {
			cam = GameCamera.mainCamera;
		}
		
		
		Vector3 pos = cam.WorldToViewportPoint(worldTransform.position + offset);
		
		Vector2 parentSize = Vector2.one;
		RectTransform parentRT = mRectTransform.parent as RectTransform;
		if (parentRT != null) {
			parentSize = parentRT.rect.size;
		}
		
		// With both anchors at the parent's bottom-left corner, anchoredPosition is an offset from
		// that corner. A viewport x of 0.5 in a parent 800 wide gives 400.
		mRectTransform.anchorMin = Vector2.zero;
		mRectTransform.anchorMax = Vector2.zero;
		mRectTransform.anchoredPosition = new Vector2(pos.x*parentSize.x, pos.y*parentSize.y);
	}
	
#endregion Methods
	
}
