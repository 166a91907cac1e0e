/*
 * Keeps a wheel's visual transform matched to its WheelCollider pose each frame. Another path
 * spins the wheel from a distance travelled along the road instead. ReplaceWheelMesh spawns a new
 * mesh, scaled to the current mesh's height, and must run before CreateMeshCollider or
 * DetachFromCar, since both need that spawned mesh. A detachable wheel with a trigger collider
 * breaks loose on contact: it unparents, disables the wheel collider, turns the mesh collider
 * solid and adds a rigidbody hinged to the car.
 */
using UnityEngine;

public class WheelMeshController : MonoBehaviour
{
	
	[SerializeField] private bool m_Detachable = false;
	
	private bool mInitialPosSet = false;
	private Vector3 mInitialPos;
	
	private bool mDetached;
	
	private GameObject mWheelMesh;

	public WheelCollider wheelCollider;

	/// <summary>
	/// The hinge breaks above a force of 20000; infinite torque means it never breaks by torque.
	/// </summary>
	public static readonly float ksBreakForce  = 20000;
    public static readonly float ksBreakTorque = Mathf.Infinity;

	
	// This is used for custom body rotations based on rigidbody
	private float mRotation;
	public float rotation
	{
		set
		{
			mRotation = value;
		}
		
		get
		{
			return mRotation;
		}
	}
	
	private Transform mTransform;
	
	public bool isDetached {
		get {
			return mDetached;
		}
	}
	
	void Awake()
	{
		mTransform = transform;
		mTransform.localRotation = Quaternion.identity;
	}
	
	void OnDisable()
	{
		// An unparented wheel is detached, so its loose pose is left untouched.
		if(mTransform.parent == null) {
			return;
		}
		
		if(mInitialPosSet) {
			// Restores the local position captured on the first Update.
			mTransform.localPosition = mInitialPos;
		}
		mTransform.localRotation = Quaternion.identity;
	}

	public void ApplyCustomRotation()
	{
		// The stored value is in radians and turns the wheel about its local x axis.
		mTransform.localRotation = Quaternion.Euler(mRotation * Mathf.Rad2Deg, 0, 0);
	}

	public void SetRotationUsingBahnPosition( float bahnPos )
	{
		if ( wheelCollider == null )
		{
			return;
		}

		float r = wheelCollider.radius;

		// Rolling angle is distance over radius: a position of 3 with radius 0.3 gives 10 radians.
		rotation = bahnPos / r;
		ApplyCustomRotation();
	}
	
	void Update()
	{
		if(mDetached) {
			return;
		}
		
		if(!mInitialPosSet) {
			// Captured once, before the collider pose first overwrites the position.
			mInitialPos = mTransform.localPosition;
			mInitialPosSet = true;
		}
		
		// Kinematic or missing bodies get no collider pose copied onto the wheel.
		if ( (wheelCollider == null) || (wheelCollider.attachedRigidbody == null) 
		|| wheelCollider.attachedRigidbody.isKinematic ) {
			return;
		}
		
		Vector3 pos;
		Quaternion rot;
		wheelCollider.GetWorldPose(out pos, out rot);
		
		mTransform.position = pos;
		mTransform.rotation = rot;
	}
	
	public void ReplaceWheelMesh(WheelMesh newWheelMesh) {
		// Only the renderer is hidden; the original MeshFilter is still read below for sizing.
		GetComponent<MeshRenderer>().enabled = false;
		
		if(mWheelMesh != null) {
			Destroy(mWheelMesh);
			mWheelMesh = null;
		}
		
		WheelMesh child = Instantiate(newWheelMesh);
		mWheelMesh = child.gameObject;
		child.transform.SetParent(transform, false);

        float currentWheelSize  = GetComponent<MeshFilter>().sharedMesh.bounds.max.y;
        float newWheelSize      = newWheelMesh.GetComponent<MeshFilter>().sharedMesh.bounds.max.y;

        // A positive local x marks a right wheel, whose mesh gets a half turn about y.
        bool isRight = transform.localPosition.x > 0;
        if (isRight) {
            child.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }

        // Scale is the height ratio: current 0.35 over new 0.5 gives 0.7.
        float scale = currentWheelSize/newWheelSize;

        child.transform.localScale = new Vector3(scale, scale, scale);
	}
	
	public void OnTriggerEnter(Collider other) {
		if(!m_Detachable || mDetached) {
			return;
		}

        MeshCollider meshCollider = mWheelMesh.GetComponent<MeshCollider>();
		if((wheelCollider == null) || (wheelCollider.attachedRigidbody == null)) {
			return;
		}
		
		Vector3 velocity = wheelCollider.attachedRigidbody.velocity;
		// RPM becomes linear speed: 600 rpm with radius 0.3 gives about 18.85.
		DetachFromCar(velocity, wheelCollider.rpm * 2 * Mathf.PI * wheelCollider.radius / 60);
	}
	
	public void DetachFromCar(Vector3 velocity, float roadSpeed) {
		if(mDetached || !m_Detachable) {
			return;
		}
		
		if((mWheelMesh == null) || (wheelCollider == null)) {
			return;
		}
		
		// Set before anything else, so later triggers and calls return early.
		mDetached = true;
		
		transform.parent = null;
		
		// Disabling the component stops Update from snapping the wheel back to the collider pose.
		enabled = false;

		Rigidbody carBody = wheelCollider.attachedRigidbody;
		wheelCollider.enabled = false;

        MeshCollider meshCollider = mWheelMesh.GetComponent<MeshCollider>();
        meshCollider.sharedMesh = mWheelMesh.GetComponent<MeshFilter>().sharedMesh;
        // Unity requires a non-kinematic rigidbody to use a convex mesh collider; clearing
        // isTrigger makes the wheel collide solidly.
        meshCollider.convex     = true;
        meshCollider.isTrigger  = false;

		float radius                          = wheelCollider.radius;
		float wheelRotation                   = roadSpeed / radius;

		Rigidbody body = gameObject.AddComponent<Rigidbody>();
		// The loose wheel starts with the car's velocity.
		body.velocity                = velocity;
		body.mass                    = wheelCollider.mass;
		body.interpolation           = RigidbodyInterpolation.Interpolate;

		HingeJoint joint = gameObject.AddComponent<HingeJoint>( );
		// The hinge ties the wheel to the car about its local x axis, at the wheel's origin.
		joint.connectedBody          = carBody;
		joint.anchor                 = Vector3.zero;
		joint.axis                   = new Vector3( 1, 0, 0 );
		joint.breakForce             = ksBreakForce;
		joint.breakTorque            = ksBreakTorque;
	}
	
	public void MakeDetachable() {
		if(m_Detachable) {
			// Already made detachable
			return;
		}
		
		m_Detachable = true;
	}

    public void CreateMeshCollider()
    {
        if(!m_Detachable) {
			return;
		}
		
		// Skipped when no mesh has been spawned or a collider already exists, so repeat calls add
		// nothing.
		if((mWheelMesh == null) || (mWheelMesh.GetComponent<MeshCollider>() != null)) {
			return;
		}
		
		MeshCollider meshCollider = mWheelMesh.AddComponent<MeshCollider>();
		meshCollider.sharedMesh = mWheelMesh.GetComponent<MeshFilter>().sharedMesh;
		meshCollider.convex = true;
		// While attached, the collider only reports contacts and does not push against them.
		meshCollider.isTrigger = true;
		
		// The relay forwards trigger contacts on the mesh child to this controller.
		WheelMeshTrigger trigger = mWheelMesh.AddComponent<WheelMeshTrigger>();
		trigger.wmc = this;
    }
}

/// <summary>
/// Relay placed on the spawned wheel mesh, passing its trigger contacts to the owning controller
/// when one is set.
/// </summary>
public class WheelMeshTrigger : MonoBehaviour
{
	public WheelMeshController wmc;
	
	public void OnTriggerEnter(Collider other) {
		if(wmc != null) {
			wmc.OnTriggerEnter(other);
		}
	}
}
