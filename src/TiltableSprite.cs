/*
 * Animates a UI sprite in one of two modes, picked each frame by GamePlatform.HasKeyInput. With
 * key input, selectedState rises while this object is the EventSystem's selected object and falls
 * otherwise, blending the Image colour and scale. Tilt set through SetTilt decays toward zero
 * while unselected and is applied as a rotation. Without key input, the object's own Image is
 * hidden once, the shared static colours and speed are overwritten, and pointer down/up drives
 * selectedState, which colours the first child's Image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class TiltableSprite : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	private static UnityEngine.Color	defaultColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, .3f);
	private static UnityEngine.Color	selectedColor = new UnityEngine.Color(0.75f, 0.75f, 0.75f, 0.75f );
	private static float				toggleSpeed = 10.0f;
	
	/// <summary>
	/// At 1.0 the scale lerp always gives defaultSize, so selection changes only the colour.
	/// </summary>
	private static float				selectedSizeFact = 1.0f;
	private static float				maxTiltDegrees = 15.0f;
	private static float				tiltResetSpeed = 10.0f;
	
	private UnityEngine.Vector3			defaultSize = Vector3.one;

	private float						curTiltX = 0.0f;
	private float						curTiltY = 0.0f;

	private float						selectedState = 0.0f;
	private	bool						deactivatedTiltSprite = false;
	
	private bool						pointerDown = false;

	public void SetTilt( float tiltX, float tiltY ) 
	{ 
		// Tilt is kept in [-1,1]. Update maps this range to ±maxTiltDegrees.
		curTiltX = Mathf.Clamp( tiltX, -1.0f, 1.0f );
		curTiltY = Mathf.Clamp( tiltY, -1.0f, 1.0f );
	}

	public bool IsSelected { get { return (UnityEngine.EventSystems.EventSystem.current != null) && (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == this.gameObject); } }
	
	public float TiltX { get { return curTiltX; } }
	public float TiltY { get { return curTiltY; } }

	void Update() {
		
		if( GamePlatform.HasKeyInput )
		{
			if( !this.IsSelected )
			{
				// At toggleSpeed 10 a full fade from 1 to 0 takes 0.1 s.
				this.selectedState -= Time.deltaTime * toggleSpeed;
				
				if( this.selectedState < 0.0f )
					this.selectedState = 0.0f;
				
				if( Mathf.Abs(this.curTiltX) > 0.0f )
				{
					// Linear decay toward zero that keeps the sign and stops at zero. At speed 10,
					// a tilt of 1 settles in 0.1 s.
					float		tiltMag = Mathf.Abs(this.curTiltX) - Time.deltaTime * tiltResetSpeed;
					
					if( tiltMag < 0.0f )
						tiltMag = 0.0f;
					
					this.curTiltX = Mathf.Sign(this.curTiltX) * tiltMag;
				}
				
				if( Mathf.Abs(this.curTiltY) > 0.0f )
				{
					float		tiltMag = Mathf.Abs(this.curTiltY) - Time.deltaTime * tiltResetSpeed;
					
					if( tiltMag < 0.0f )
						tiltMag = 0.0f;
					
					this.curTiltY = Mathf.Sign(this.curTiltY) * tiltMag;
				}
			}
			else
			{
				this.selectedState += Time.deltaTime * toggleSpeed;
				
				if( this.selectedState > 1.0f )
					this.selectedState = 1.0f;
			}
			
			// Sine easing: tilt 1 gives 15°, and tilt 0.5 gives sin(π/4)·15 ≈ 10.6°.
			float rotZ = Mathf.Sin( this.curTiltX * Mathf.PI * 0.5f ) * maxTiltDegrees;
			float rotX = Mathf.Sin( this.curTiltY * Mathf.PI * 0.5f ) * maxTiltDegrees;
			
			this.GetComponent<Image>().color = UnityEngine.Color.Lerp( TiltableSprite.defaultColor, TiltableSprite.selectedColor, this.selectedState );
			
			this.GetComponent<RectTransform>().localScale = this.defaultSize * Mathf.Lerp( 1.0f, TiltableSprite.selectedSizeFact, this.selectedState );
			// Horizontal tilt turns the sprite about Y, and vertical tilt about X.
			this.GetComponent<RectTransform>().localRotation = Quaternion.Euler( rotX, rotZ, 0 );
		} 
		else
			// OTT version; only show outline when selected
		{
			if( !deactivatedTiltSprite )
			{
				this.GetComponent<Image>().enabled = false;
				
				deactivatedTiltSprite = true;
				
				// These fields are static, so the new colours and speed apply to every
				// TiltableSprite from then on.
				TiltableSprite.defaultColor = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
				TiltableSprite.selectedColor = new UnityEngine.Color(0.7f, 0.7f, 0.7f, 1.0f);
				TiltableSprite.toggleSpeed = 15.0f;
			}
			
			if( pointerDown )
			{
				selectedState += Time.deltaTime * TiltableSprite.toggleSpeed;
				if( selectedState > 1.0f )
				{
					selectedState =  1.0f;
				}
			}
			else
			{
				this.selectedState -= Time.deltaTime * TiltableSprite.toggleSpeed;
				
				if( this.selectedState < 0.0f )
					this.selectedState = 0.0f;
			}
			
			// Needs a first child with an Image. That child's colour is what shows the pressed
			// state in this mode.
			this.transform.GetChild(0).GetComponent<Image>().color = UnityEngine.Color.Lerp( TiltableSprite.defaultColor, TiltableSprite.selectedColor, this.selectedState );
		}
	}
	
#region IPointerDownHandler implementation

	/// <summary>
	/// The pointer flag is read only in the mode without key input.
	/// </summary>
	public void OnPointerDown (PointerEventData data)
	{
		pointerDown = true;
	}
	public void OnPointerUp (PointerEventData data)
	{
		pointerDown = false;
	}

#endregion
}
