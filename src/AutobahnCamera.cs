/*
 * Moves this object along the road at a steady speed, keeping it on the centre line at ground
 * height. A separate camera transform is placed at a road position offset from it, keeps its own
 * height and is aimed at this object.
 */
using UnityEngine;

public class AutobahnCamera : MonoBehaviour {
	
	[SerializeField]
	private Autobahn 		m_Autobahn = null;
	/// <summary>
	/// Last part found; passed to GetPart as a hint and kept whenever that lookup returns null.
	/// </summary>
	private AutobahnPart 	m_AutobahnPart = null;
	
	public Transform cameraTransform = null;
	
	public float bahnPosition = 0;
	/// <summary>
	/// A negative value places the camera behind the object along the road; -20 puts it 20 road
	/// units back.
	/// </summary>
	public float cameraBahnOffset = -20;
	
	public float speed = 10;

	public Autobahn autobahn {
		get {
			return m_Autobahn;
		}
	}
	
	// Use this for initialization
	void Start () {
		if(m_Autobahn == null) {
				return;
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		bahnPosition += speed * Time.deltaTime;
		
		if(m_Autobahn != null) {
			AutobahnPart part = m_Autobahn.GetPart(bahnPosition, m_AutobahnPart);
			if(part != null) {
				m_AutobahnPart = part;
			}
			
			if(m_AutobahnPart != null) {
				Vector3 carPos = m_AutobahnPart.GetCarPosition(bahnPosition, 0f);
				carPos.y = 0f;
				this.transform.position = carPos;
				
				float y = cameraTransform.position.y;
				float cameraBahnPosition = bahnPosition + cameraBahnOffset;
				AutobahnPart cameraPart = m_Autobahn.GetPart(cameraBahnPosition, m_AutobahnPart);
				// If no part holds the offset position, the object's own part is used instead, and
				// its formula then extends past that part's ends.
				if(cameraPart == null) {
					cameraPart = m_AutobahnPart;
				}
				Vector3 camPos = cameraPart.GetCarPosition(cameraBahnPosition, 0f);
				camPos.y = y;
				cameraTransform.position = camPos;
				
				cameraTransform.LookAt(transform, Vector3.up);
			}
		}
	}
}
