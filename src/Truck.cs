/*
 * Drives a truck built from a tractor, a trailer and an optional hanger body. The bodies move
 * kinematically along a pose supplied each step until a trigger hit switches them to free physics.
 * UpdateTransform moves the bodies and records two mesh poses, and Update blends between those
 * poses. SpawnPhysics reparents the meshes onto the bodies, turns on the wheels and colliders, and
 * applies the velocity stored by SetVelocity. OnDespawned undoes all of this, rebuilding any
 * missing hinge joints from the settings copied in Start, so a pooled truck can run again.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Car))]
public class Truck : MonoBehaviour
{
    /// <summary>
    /// True from the first SpawnPhysics call until OnDespawned clears it; while true,
    /// UpdateTransform no longer moves the bodies.
    /// </summary>
    public bool HasSpawnedPhysics
    {
        get {
            return mHasSpawnedPhysics;
        }
    }

    /// <summary>
    /// Stored by SetVelocity and applied only when SpawnPhysics hands the bodies to physics.
    /// </summary>
    private Vector3 velocity;
    private Vector3 hangerVelocity;
    
    public Rigidbody tractor;
    public Rigidbody trailer;
    public Rigidbody hanger;

    public Transform tractorMesh;
    public Transform trailerMesh;
    public Transform hangerMesh;

    public Transform hangerConnector;

    public float hangerLength = 16;

    public GameObject hangerShadow;

    public GameObject tractorWheels;
    public GameObject trailerWheels;
    public GameObject hangerWheels;

    public GameObject tractorColliders;
    public GameObject trailerColliders;
    public GameObject hangerColliders;

    /// <summary>
    /// Local positions captured in Awake; they place the bodies relative to the root pose and
    /// restore them on despawn.
    /// </summary>
    private Vector3 mTractorOffset;
    private Vector3 mTrailerOffset;
    private Vector3 mHangerOffset;

    /// <summary>
    /// Only raised by UpdatePeakAltitude; OnDespawned resets them to 0, so heights below zero never
    /// register.
    /// </summary>
    private float mTractorPeakAltitude;
    private float mTrailerPeakAltitude;
    private float mHangerPeakAltitude;

    /// <summary>
    /// Hinge settings kept so OnDespawned can recreate a joint; the trailer set is filled only when
    /// a hanger exists.
    /// </summary>
    private HingeJointProperties mTractorJointProps = new HingeJointProperties();
    private HingeJointProperties mTrailerJointProps = new HingeJointProperties();

    private bool mHasSpawnedPhysics;
    private bool mMeshInterpolationStarted;

    /// <summary>
    /// Previous and latest root poses that Update blends between.
    /// </summary>
    private Vector3 mMeshPos0;
    private Vector3 mMeshPos1;
    private Quaternion mMeshRot0;
    private Quaternion mMeshRot1;

    private Car mCar;

    // Use this for initialization
    void Awake() {
        // The hanger offset is read only when a hanger is assigned, because the hanger is
        // optional.
        mCar = GetComponent<Car>();

        mTractorOffset = tractor.transform.localPosition;
        mTrailerOffset = trailer.transform.localPosition;

        if (hanger != null) {
            mHangerOffset = hanger.transform.localPosition;
        }
    }
    
    void SetColliderLayer(int l) {
        tractor.gameObject.layer = l;
        trailer.gameObject.layer = l;

        var tractorColliders = this.tractorColliders.GetComponentsInChildren<Collider>();
        foreach (var c in tractorColliders) {
            var go = c.gameObject;
            // Colliders already on the wheel platform layer keep it; every other collider object
            // follows the requested layer.
            if (go.layer != Car.WheelPlatformLayer)
                go.layer = l;
        }

        var trailerColliders = this.trailerColliders.GetComponentsInChildren<Collider>();
        foreach (var c in trailerColliders) {
            var go = c.gameObject;
            if (go.layer != Car.WheelPlatformLayer)
                go.layer = l;
        }

        if (hanger != null) {
            hanger.gameObject.layer = l;

            var hangerColliders = this.hangerColliders.GetComponentsInChildren<Collider>();
            foreach (var c in hangerColliders) {
                var go = c.gameObject;
                if (go.layer != Car.WheelPlatformLayer)
                    go.layer = l;
            }
        }
    }

    void Start() {
        // A truck that starts uncrashed begins kinematic, with its wheels hidden and its colliders
        // on the kinematic layer.
        if (!mCar.HasCrashed) {
            tractorWheels.SetActive(false);
            trailerWheels.SetActive(false);
            if (hangerWheels != null) {
                hangerWheels.SetActive(false);
            }

            SetColliderLayer(Car.KinematicLayer);
        }
        
        // Copied here, before anything can remove the joints, so that OnDespawned has settings to
        // rebuild them from.
        mTractorJointProps.CopyFromJoint(tractor.GetComponent<HingeJoint> ());
        if (hanger != null)
            mTrailerJointProps.CopyFromJoint(trailer.GetComponent<HingeJoint> ());
    }

    void OnSpawned() {
        tractorWheels.SetActive(false);
        trailerWheels.SetActive(false);
        if (hangerWheels != null) {
            hangerWheels.SetActive(false);
        }

        // Re-shows the shadow that SpawnPhysics hid.
        if (hangerShadow != null) {
            hangerShadow.SetActive(true);
        }
    }

    void OnDespawned() {
        // Reset meshes
        
        mCar.meshTransform.localPosition = Vector3.zero;
        
        // Meshes go back under the car's mesh root at the same offsets as the bodies, which undoes
        // the reparenting done in SpawnPhysics.
        tractorMesh.parent = mCar.meshTransform;
        tractorMesh.localPosition = mTractorOffset;
        tractorMesh.localRotation = Quaternion.identity;

        trailerMesh.parent = mCar.meshTransform;
        trailerMesh.localPosition = mTrailerOffset;
        trailerMesh.localRotation = Quaternion.identity;
        
        if (hangerMesh != null) {
            hangerMesh.parent = hangerConnector;
            hangerMesh.localPosition = Vector3.zero;
            hangerMesh.localRotation = Quaternion.identity;
        }

        // Reset physics

        tractor.isKinematic = true;
        // The bodies are made kinematic before they are moved back to their offsets, so physics
        // does not act on the reset.
        trailer.isKinematic = true;

        if (hanger != null) {
            hanger.isKinematic = true;
        }

        SetColliderLayer(Car.KinematicLayer);

        tractor.transform.localPosition = mTractorOffset;
        tractor.transform.localRotation = Quaternion.identity;

        trailer.transform.localPosition = mTrailerOffset;
        trailer.transform.localRotation = Quaternion.identity;

        if (hanger != null) {
            hanger.transform.localPosition = mHangerOffset;
            hanger.transform.localRotation = Quaternion.identity;
        }

        // Reset joints
        
        if (tractor.GetComponent<HingeJoint> () == null) {
            // A joint is added only when none is present; it gets the copied settings and is
            // reconnected to the trailer.
            var joint = tractor.gameObject.AddComponent<HingeJoint> ();
            mTractorJointProps.SetToJoint(joint);
            joint.connectedBody = trailer;
        }

        if (hanger != null && trailer.GetComponent<HingeJoint> () == null) {
            var joint = trailer.gameObject.AddComponent<HingeJoint> ();
            mTrailerJointProps.SetToJoint(joint);
            joint.connectedBody = hanger;
        }

        // Reset peak altitudes

        mTractorPeakAltitude = 0;
        mTrailerPeakAltitude = 0;
        mHangerPeakAltitude = 0;

        // Clearing both flags lets the next UpdateTransform drive the bodies again and snap the
        // mesh without blending.
        mHasSpawnedPhysics = false;
        mMeshInterpolationStarted = false;
    }

    public void UpdateTransform(Vector3 newPos, Quaternion rotation, Quaternion hangerRotation) {
        if (!mHasSpawnedPhysics)
        {
            // Each body sits at the root plus its rotated offset; for example, offset (0,0,-5)
            // rotated 90° about y gives (-5,0,0), so a root at (10,0,0) puts the body at (5,0,0).
            trailer.MovePosition(newPos + rotation * mTrailerOffset);
            trailer.MoveRotation(rotation);
            
            tractor.MovePosition(newPos + rotation * mTractorOffset);
            tractor.MoveRotation(rotation);

            // The first pose snaps the mesh and fills both samples, so Update starts without a
            // jump.
            if (!mMeshInterpolationStarted) {
                mCar.meshTransform.position = newPos;
                mCar.meshTransform.rotation = rotation;
                
                mMeshPos0 = newPos;
                mMeshPos1 = newPos;
                mMeshRot0 = rotation;
                mMeshRot1 = rotation;
                
                mMeshInterpolationStarted = true;
            }
            else {
                // Shifts the latest pose into the previous slot, so Update blends from the last
                // step toward this one.
                mMeshPos0 = mMeshPos1;
                mMeshRot0 = mMeshRot1;
                 
                mMeshPos1 = newPos;
                mMeshRot1 = rotation;
            }
            
            if (hanger != null) {
                // The hanger mesh stays parented to the connector here, so the body copies the
                // mesh's resulting world pose.
                hangerMesh.rotation = hangerRotation;
                hanger.MovePosition(hangerMesh.position);
                hanger.MoveRotation(hangerMesh.rotation);
            }
        }
        else {
            // After physics takes over, this stops Update from overwriting the mesh root.
            mMeshInterpolationStarted = false;
        }
    }
    
    void Update() {
        if (mMeshInterpolationStarted) {
            // LerpUnclamped lets an alpha above 1 extrapolate past the latest pose.
            float t = InterpolationManager.InterpolationAlpha;
            mCar.meshTransform.position = Vector3.LerpUnclamped(mMeshPos0, mMeshPos1, t);
            mCar.meshTransform.rotation = Quaternion.LerpUnclamped(mMeshRot0, mMeshRot1, t);
        }
    }

    public void SetVelocity(Vector3 vel, Vector3 hangerVel) {
        velocity = vel;
        hangerVelocity = hangerVel;
    }
    
    public void OnTriggerEnter(Collider other) {
        // ignore decor and collectables
        if (other.gameObject.CompareTag(Tags.Decor) || other.gameObject.CompareTag(Tags.Collectable))
            return;

        if (other.attachedRigidbody != null) {
            // Crash other car if it doesn't have a shield
            var car = other.attachedRigidbody.GetComponent<Car>();
            // Shielded cars and bodies without a Car are not crashed, but the truck still switches
            // to physics below; the impact is the squared relative speed, so velocities (0,0,20)
            // and (0,0,-10) give 900.
            if (car != null && !car.HasShield) {
                // Calculate impact vector
                var impact = (car.ActualVelocity - mCar.ActualVelocity).sqrMagnitude;
                car.Crash(impact);
            }
        }

        // Only trigger physics simulation this once
        SpawnPhysics();
    }

    /// <summary>
    /// Further calls do nothing because of the guard, so several triggers or callers can invoke it.
    /// </summary>
    public void SpawnPhysics() {
        if (mHasSpawnedPhysics) {
            return;
        }

        mHasSpawnedPhysics = true;
        mMeshInterpolationStarted = false;

        // Parent trucks to physics objects
        tractorMesh.parent = tractor.transform;
        // The meshes are reparented and zeroed onto the bodies so they follow the simulated bodies
        // from now on.
        trailerMesh.parent = trailer.transform;

        // Zero Transform
        tractorMesh.localPosition = Vector3.zero;
        tractorMesh.localRotation = Quaternion.identity;
        trailerMesh.localPosition = Vector3.zero;
        trailerMesh.localRotation = Quaternion.identity;
        
        if (hanger != null) {
            hangerMesh.parent = hanger.transform;
            hangerMesh.localPosition = Vector3.zero;
            hangerMesh.localRotation = Quaternion.identity;
        }

        tractorWheels.SetActive (true);
        trailerWheels.SetActive (true);
        if (hangerWheels != null) {
            hangerWheels.SetActive(true);
        }

        // Bodies become dynamic only after the meshes are attached, then the colliders move to the
        // default layer.
        tractor.isKinematic = false;
        trailer.isKinematic = false;

        if (hanger != null) {
            hanger.isKinematic = false;
        }

        SetColliderLayer(Car.DefaultLayer);

        // The tractor and trailer share one velocity, while the hanger uses its own.
        tractor.velocity = velocity;
        trailer.velocity = velocity;

        if (hanger != null) {
            hanger.velocity = hangerVelocity;
        }

        // simulate drifting
        if(mCar.wheelFrontLeft != null)
            mCar.wheelFrontLeft.steerAngle = Random.Range(-20,20);
        // As for the left wheel, the integer overload of Random.Range gives a whole angle from -20
        // to 19.
        if(mCar.wheelFrontRight != null)
            mCar.wheelFrontRight.steerAngle = Random.Range(-20,20);

        // Hide shadow as trailer is now airborne
        if (hangerShadow != null) {
            hangerShadow.SetActive(false);
        }
    }

    /// <summary>
    /// Each body's peak height only rises, and a body that is null is skipped.
    /// </summary>
    public void UpdatePeakAltitude() {
        if (tractor != null) {
            mTractorPeakAltitude = Mathf.Max(mTractorPeakAltitude, tractor.position.y);
        }
        if (trailer != null) {
            mTrailerPeakAltitude = Mathf.Max(mTrailerPeakAltitude, trailer.position.y);
        }
        if (hanger != null) {
            mHangerPeakAltitude = Mathf.Max(mHangerPeakAltitude, hanger.position.y);
        }
    }
}
