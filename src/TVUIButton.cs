/*
 * Animates this mesh to follow the selection state of a UI button. While button is the
 * EventSystem's selected object, the mesh fades toward a brighter color, grows up to 1.1 times its
 * size and copies the remote's current tilt; otherwise it shrinks back and its tilt decays to
 * zero. Awake records the rest position and scale, and each frame rebuilds rotation and position
 * from them, so offsets never build up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(MeshRenderer))]
public class TVUIButton : MonoBehaviour {
	public GameObject button;
	
	static Color defaultColor = new Color(0.5f, 0.5f, 0.5f, 0.3f);
	static Color selectedColor = new Color(0.75f, 0.75f, 0.75f, 0.75f);
	
	static float selectedSizeFact = 1.1f;
	static float toggleSpeed = 10;
	
	static float maxTiltDegrees = 1;
	static float maxTiltMoveRel = -0.02f;
	static float tiltResetSpeed = 10;
	
	float curTiltX;
	float curTiltY;
	
	/// <summary>
	/// Starts at -1, outside the 0..1 range, so the first Update always applies color and scale.
	/// </summary>
	float lastSelectedState = -1;
	Vector3 defaultPosition = Vector3.zero;
	Vector3 defaultSize = Vector3.one;
	
	Transform transform;
	MeshRenderer meshRenderer;
	float selectedState;
	
	// Use this for initialization
	void Awake () {
		transform = GetComponent<Transform>();
		meshRenderer = GetComponent<MeshRenderer>();
		defaultPosition = transform.localPosition;
		defaultSize = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		bool isSelected = button != null && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == button;
		
		if(isSelected) {
			curTiltX = ATVRemoteInputModule.CurButtonTilt.x;
			curTiltY = ATVRemoteInputModule.CurButtonTilt.y;
			// With toggleSpeed 10, the state crosses the full 0..1 range in 0.1 seconds.
			selectedState += Time.deltaTime * toggleSpeed;
			if(selectedState > 1)
				selectedState = 1;
		} else {
			selectedState -= Time.deltaTime * toggleSpeed;
			if(selectedState < 0)
				selectedState = 0;
		}
		
		// Color and scale are written only when the state has changed, so a button at rest is left
		// untouched.
		if(selectedState != lastSelectedState) {
			meshRenderer.material.color = Color.Lerp (defaultColor, selectedColor, selectedState);
			transform.localScale = defaultSize * Mathf.Lerp(1, selectedSizeFact, selectedState);
			lastSelectedState = selectedState;
		}
		
		if(!isSelected) {
			if(Mathf.Abs(curTiltX) > 0) {
				// Shrinks the magnitude toward zero and keeps the sign. For example, a tilt of 0.5
				// at deltaTime 0.02 becomes 0.3.
				float resetTiltX = Mathf.Abs(curTiltX) - Time.deltaTime * tiltResetSpeed;
				if(resetTiltX < 0)
					resetTiltX = 0;
				
				curTiltX = Mathf.Sign(curTiltX) * resetTiltX;
			}
			
			if(Mathf.Abs(curTiltY) > 0) {
				float resetTiltY = Mathf.Abs(curTiltY) - Time.deltaTime * tiltResetSpeed;
				if(resetTiltY < 0)
					resetTiltY = 0;
				
				curTiltY = Mathf.Sign(curTiltY) * resetTiltY;
			}
		}
		
		float tiltX = 0;
		float tiltY = 0;
		transform.localPosition = defaultPosition;
		if(!Mathf.Approximately(curTiltX, 0) || !Mathf.Approximately(curTiltY, 0)) {
			// The sine maps a tilt of 1 to the full maxTiltDegrees; a tilt of 0.5 gives about 0.71
			// degrees.
			tiltX = Mathf.Sin(curTiltX * Mathf.PI * 0.5f) * maxTiltDegrees;
			tiltY = Mathf.Sin(curTiltY * Mathf.PI * 0.5f) * maxTiltDegrees;
			transform.localRotation = Quaternion.Euler(tiltY, 0, tiltX);
			
			//move it down depending on distance to lowest point
			float pivotHeight = transform.position.y;
			float lowestHeight = pivotHeight;
			// Checks the four corners at ±0.5 in local XZ to find the lowest world height after
			// rotation.
			for(int y=-1; y<=1; y+=2) {
				for(int x=-1; x<=1; x+=2) {
					Vector3 curPoint = transform.TransformPoint(new Vector3(x * 0.5f, 0, y * 0.5f));
					if(curPoint.y < lowestHeight)
						lowestHeight = curPoint.y;
				}
			}
			
			Vector3 newPos = defaultPosition;
			// Shifts slightly against the tilt, scaled by rest size; with -0.02, a tilt of 1 moves
			// x by +0.02 times size.x.
			newPos.x -= curTiltX * maxTiltMoveRel * defaultSize.x;
			newPos.z += curTiltY * maxTiltMoveRel * defaultSize.z;
			// Raising by the pivot height minus the lowest corner height puts the lowest tilted
			// corner back at the pivot height.
			newPos.y += (pivotHeight - lowestHeight);
			transform.localPosition = newPos;
		} else {
			transform.localRotation = Quaternion.identity;
		}
	}
}
