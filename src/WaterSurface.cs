using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Registers itself in a static list so IsBelowSurface can query every live surface, and keeps the
/// colliders touching its trigger grouped by rigidbody.
/// </summary>
public class WaterSurface : MonoBehaviour {
    
    
    private struct ColliderItem {
        public Rigidbody     body;
        public Collider      collider;
        public ParticleEmitter rippleEffect;
        /// <summary>
        /// Shared by every entry of the same rigidbody, so the once-per-dive underwater flag is per
        /// body, not per collider.
        /// </summary>
        public BodyWaterData data;
        
        public ColliderItem(Rigidbody body, Collider collider, BodyWaterData data) {
            this.body = body;
            this.collider = collider;
            this.rippleEffect = null;
            this.data = data;
        }
    };

    /// <summary>
    /// A class, not a struct, so the one instance can be shared across entries and a write to it is
    /// seen by all of them.
    /// </summary>
    private class BodyWaterData {
        public bool wasUnderwater = false;
    }

    private float        mWaterLevel = 0;
    private bool         mActivated;
    private bool         mActivatedByPart;
    private Transform    mOriginalParent;
    private Vector3      mOriginalLocalPos;
    private Quaternion   mOriginalLocalRot;
    private BoxCollider  mCollider;
    private float        waterDamageFact = 10.0f;
    
    private List<ColliderItem> mColliders = new List<ColliderItem>();

    public  bool controlledByParts = true;
    
    /// <summary>
    /// Must be called every frame while a part wants this surface; LateUpdate deactivates it on any
    /// frame without a call.
    /// </summary>
    public void ActivateByPart(WaterPart part) {
        if (!controlledByParts) {
            return;
        }
        
        mActivatedByPart = true;
        
        Transform trans = transform;

        // The original transform is captured only once, so repeated reparenting always restores
        // the first parent and local pose.
        if (mOriginalParent == null) {
            mOriginalParent   = trans.parent;
            mOriginalLocalPos = trans.localPosition;
            mOriginalLocalRot = trans.localRotation;
        }

        if (!mActivated) {
            // Activate new parent
            var parent = part.transform.parent;
            // Walks up to the ancestor tagged as terrain root; if none is found the surface stays
            // where it is.
            while ((parent != null) && (!parent.CompareTag(TerrainPart.RootTag))) {
                parent = parent.parent;
            }
            if ((parent != null) && (trans.parent != parent)) {
                trans.parent      = parent;
                trans.localPosition = mOriginalLocalPos;
                trans.localRotation = mOriginalLocalRot;
            }
            
            gameObject.SetActive(true);
            mActivated = true;
        }
    }

    private static List<WaterSurface> msSurfaces = new List<WaterSurface>();
    
    private static readonly float ksMaxAxisFactForSurfaceEstimate = 1.5f;
    private static readonly float ksMaxInvAxisFactForSurfaceEstimate = 1.0f / ksMaxAxisFactForSurfaceEstimate;
    
    private static readonly float ksParticleOffset = 0.05f;
    
    private static readonly float ksBigSplashSoundThreshold = 5.0f;

    private static readonly float ksRippleLinearVelThreshold   = 0.0f;
    private static readonly float ksRippleAngularVelThreshold  = 0.0f;
    
    private void Awake() {
        mCollider = GetComponent<BoxCollider>();
        msSurfaces.Add(this);
    }
    
    private void OnDestroy() {
        msSurfaces.Remove(this);
    }

    void Start() {
        // The water level is sampled once, so moving the surface afterwards does not change the
        // level.
        mWaterLevel = transform.position.y;
    }

    private bool _IsBelowSurface(Vector3 point, out float depth) {
        depth = mWaterLevel - point.y;
        // A negative depth means the point is above the level; the bounds check then limits it to
        // this surface's box.
        if (!mActivated|| (mCollider == null) || (depth < 0)) {
            return false;
        }
        depth = mWaterLevel - point.y;
        return mCollider.bounds.Contains(point);
    }
    
    public static bool IsBelowSurface(Vector3 point, out float depth) {
        int count = msSurfaces.Count;
        for (int i = 0; i < count; i++) {
            var surface = msSurfaces[i];
            if (surface._IsBelowSurface(point, out depth)) {
                return true;
            }
        }

        // Depth is -1 when no active surface contains the point.
        depth = -1;
        return false;
    }
    
    void OnTriggerEnter(Collider other) {
        if (other.isTrigger) {
            return;
        }

        if (other is WheelCollider) {
            return;
        }

        Rigidbody body = other.attachedRigidbody;
        
        int firstBodyIdx;
        bool alreadyFirstTime = false;
        BodyWaterData data = null;
        
        var cnt = mColliders.Count;
        // Entries of one rigidbody sit next to each other; the new collider goes right before the
        // first entry of its body, or at the end for a new body, so FixedUpdate can walk the list
        // in runs.
        for (firstBodyIdx = 0; firstBodyIdx < cnt; firstBodyIdx++) {

            var item = mColliders[firstBodyIdx];
            if (item.collider == other) {
                // already in list!
                alreadyFirstTime = true;
                return;
            } else if (mColliders[firstBodyIdx].body == body) {
                if (!alreadyFirstTime) {
                    alreadyFirstTime = true;
                    data = mColliders[firstBodyIdx].data;
                }
            } else {
                // have we reached first after existing with the same attachedRigidbody?
                if (alreadyFirstTime) {
                    break;
                }
            }
        }

        if (data == null) {
            data = new BodyWaterData();
        }
        mColliders.Insert(firstBodyIdx, new ColliderItem(body, other, data));

        // Damage, slow-down, splash and sound happen only when the body's first collider enters,
        // not for each further collider of the same body.
        if (!alreadyFirstTime) {
            var car = Car.GetCar(body);
            if (car != null) {
                // We apply some simple damage depending on the body's velocity at the moment of entering the water
                car.ApplySimpleDamage(body.velocity.magnitude*waterDamageFact, body);
                car.setInWater();
            }
            
            // apply slow-down force
            Vector3 vel = body.velocity*(-0.75f);
            vel.x = vel.z = 0;
            body.AddForce(vel, ForceMode.VelocityChange);
            
            var angVel = body.angularVelocity*(-0.75f);
            body.AddTorque(angVel, ForceMode.VelocityChange);
            
            // Add some splash effects for the first time
            if (WaterController.active != null) {
                Vector3 pos = other.bounds.center;
                pos.y = mWaterLevel;
                
                if (WaterController.active.splashEffect != null) {
                    Instantiate(WaterController.active.splashEffect, pos, Quaternion.identity);
                }
                
                float speedSQ = body.velocity.sqrMagnitude;
                
                // prevent playing splash sound for static decos
                if (!other.CompareTag(Tags.Decor)) {
                    // Squared speeds are compared to skip a square root: above 5 m/s (25 squared)
                    // plays the big splash.
                    if (speedSQ > ksBigSplashSoundThreshold * ksBigSplashSoundThreshold) {
                        AudioController.Play(WaterController.active.splashAudioId, pos);	 
                    } else {
                        AudioController.Play(WaterController.active.splashSmallAudioId, pos);
                    }
                }                
            }	
        }
    }

    void FixedUpdate() {
        Rigidbody body = null;
        int bodyStartIdx = 0;
        // A destroyed collider or body never leaves the water by itself: its entry goes here,
        // and its ripple stops.
        for (int i = mColliders.Count - 1; i >= 0; i--) {
            if (mColliders[i].collider == null || mColliders[i].body == null) {
                if (mColliders[i].rippleEffect) {
                    mColliders[i].rippleEffect.emit = false;
                }
                mColliders.RemoveAt(i);
            }
        }
        int cntOrg = mColliders.Count;
        // Runs one step past the end so the last run of equal bodies is flushed through
        // UpdateBody.
        for (int i = 0; i <= cntOrg; i++) {
            if (i != cntOrg) {
                var item = mColliders[i];
                if (item.body == body) {
                    continue;
                }
            }

            if (body != null) {
                if (!UpdateBody(body, bodyStartIdx, i - 1)) {
                    // Removing a run shortens the list; cntOrg is refreshed so the final flush
                    // still lands on the new end, and i steps back to the entry that followed the
                    // run.
                    mColliders.RemoveRange(bodyStartIdx, i - bodyStartIdx);
                    cntOrg = mColliders.Count;
                    i = bodyStartIdx;
                }
            }

            if (i < cntOrg) {
                bodyStartIdx = i;
                body = mColliders[i].body;
            }
        }
    }
    
    void LateUpdate() {
        // Surfaces not controlled by parts stay active; controlled ones must be re-activated by
        // ActivateByPart before the next LateUpdate.
        mActivated = true;
        if (controlledByParts && !mActivatedByPart) {
            // deactivate ourselves
            if (mOriginalParent != null) {
                transform.parent = mOriginalParent;
            }
            gameObject.SetActive(false);
            mActivated = false;
        }
        
        // Cleared each frame so a part's activation lasts one frame only.
        mActivatedByPart = false;
    }
    
    static readonly float ksSpherePenetrateFactor   = 1.0f;
    static readonly float ksMaxBodySelfFlyingFactor = 0.25f;


    /**
     * For each water surface we have registered, we should have a list of bodies that are currently
     * on the boundary of the surface and may penetrate water at some point.
     *
     * Each entry on the list combines the body, the collider and it's ripples.
     *
     * This function iterates over a particular chunk of those bodies, that all share the same rigidbody,
     * and returns a bool saying whether the chunk should be kept in the list.
     *
     * @param body The body for which we should apply forces from water
     * @param startIdx the index in the list of the first entry to process
     * @param endIdx the index in the list of the last entry to process
     * 
     * @return False if the body is fully above the water and its entries can be removed, true otherwise
     */
    bool UpdateBody(Rigidbody body, int startIdx, int endIdx) {
        // This function does basically two orthogonal things:
        // - Checks the list of whole body forces and applies them if necessary
        // - Checks the volume of the bodies colliders and handles ripples and splash sounds
        
        
        float bodySurfaceVolume   = 0;
        // Sums the submerged volume of each collider: whole for fully submerged ones, the
        // submerged share of the height for partly submerged ones.
        float bodyUnderwaterFact  = 0;
        var   isFullyUnderwater   = true;
        var   isFullyAboveWater   = true;
        var   isSleeping          = body.IsSleeping();

        // Handling ripples: we limit it by the angular and linear speed of the body
        float linearVelLenSQ          = 0.0f;
        float angularLenSQ            = 0.0f;
        bool isTooSlowForRipples = true;

        {
            var vel             = body.velocity;
            linearVelLenSQ      = vel.sqrMagnitude;
            angularLenSQ        = body.angularVelocity.sqrMagnitude;
            
            // With both thresholds at 0, a squared length is never below 0, so this is always
            // false and ripples are never suppressed by speed.
            isTooSlowForRipples = linearVelLenSQ  < ksRippleLinearVelThreshold*ksRippleLinearVelThreshold && 
                                  angularLenSQ    < ksRippleAngularVelThreshold*ksRippleAngularVelThreshold;
        }
        
        
        // first pass to check, if fully underwater or not
        for (var i = startIdx; i <= endIdx; i++) {
            
            var item     = mColliders[i];
            var wldCol   = item.collider;
            var wldBox   = wldCol.bounds;
            var wldSize  = wldBox.size;

            var surfaceVol      = wldSize.x * wldSize.y * wldSize.z;
            bodySurfaceVolume += surfaceVol;

            if (wldBox.max.y > mWaterLevel) {
                isFullyUnderwater = false;
            }
            
            if (wldBox.min.y < mWaterLevel) { 
                isFullyAboveWater = false;
            }

            if (wldBox.max.y < mWaterLevel) {
                // Fully underwater
                bodyUnderwaterFact += surfaceVol;
            } else if (wldBox.min.y < mWaterLevel) {
                // Partially underwater
                float penetratedDepth = mWaterLevel - wldBox.min.y;
                bodyUnderwaterFact += surfaceVol * penetratedDepth / wldSize.y;
            }
            
            // This is a heuristic, determining whether the surface is too far away from a plane aligned with axes
            var xzHeightRatio      = wldSize.x / wldSize.z;
            // A width-to-depth ratio outside 1/1.5..1.5 counts as slanted; e.g. 3 by 1 gives 3 and
            // gets no ripple.
            var isSlantedSurface   = xzHeightRatio < ksMaxInvAxisFactForSurfaceEstimate || xzHeightRatio > ksMaxAxisFactForSurfaceEstimate;

            if (wldBox.max.y < mWaterLevel || isSlantedSurface || isTooSlowForRipples) {
                // totally underwater or slanted => if the ParticleEmitter is still attached, remove it
                if (item.rippleEffect) {
                    item.rippleEffect.emit = false;
                    item.rippleEffect      = null;
                    // ColliderItem is a struct, so the changed copy has to be written back into
                    // the list.
                    mColliders[i]          = item;
                }
            } else if (wldBox.min.y < mWaterLevel) {
                float  penetration = mWaterLevel - wldBox.min.y;
                // partially penetrated but not slanted
                Vector3 emitPos = wldBox.min + wldSize * (penetration / wldSize.y);
                emitPos.y = mWaterLevel + ksParticleOffset; 
                
                
                if ((item.rippleEffect == null) && (WaterController.active != null)) {
                    item.rippleEffect = WaterController.active.AddRipple();
                    mColliders[i] = item;
                }
                
                if (item.rippleEffect != null) {
                    item.rippleEffect.transform.position = emitPos;
                }
            }
        }

        var car = Car.GetCar(body);
            
        // Check if it's the first time completely underwater
        if (isFullyUnderwater) {
            // Every entry of the run shares the same data object, so the first entry stands for
            // the whole body.
            BodyWaterData data = mColliders[startIdx].data;
            if (!data.wasUnderwater) {
                // Submit underwater event only once
                if (car != null) {
                    car.setUnderwater();
                }

                // We first time go underwater
                Vector3 hitPos = body.transform.position;
                hitPos.y = mWaterLevel;
                if (WaterController.active != null) {
                    AudioController.Play(WaterController.active.bubbleAudioId, hitPos);
                    WaterController.active.EmmitRipple(hitPos);
                }
                
                data.wasUnderwater = true;	
            }
        }

        // The body is sleeping -> there is no need to apply any forces 
        if (isSleeping) {
            return true;
        }

        if (car != null) {
            // Divides by the summed volume; colliders with zero-size bounds would give a zero
            // divisor.
            car.SetUnderwaterFact(bodyUnderwaterFact/bodySurfaceVolume, body);	
        }

        // The body is fully above the water -> we can leave without applying anyforces
        if (isFullyAboveWater) {
            // Returning false makes FixedUpdate drop every entry of this body until it triggers
            // again, so their ripples stop here.
            for (int i = startIdx; i <= endIdx; i++) {
                if (mColliders[i].rippleEffect) {
                    mColliders[i].rippleEffect.emit = false;
                }
            }
            return false;
        }

        // We apply server drag forces that cancel as much the current forces as possible
        float dragForce    = 5.0f;
        float dragTorque   = 5.0f;
        // Scaled by mass so the slow-down rate does not depend on body weight.
        Vector3 fluidDrag  = body.velocity * -dragForce * body.mass;
        Vector3 fluidTorque = body.angularVelocity*-dragTorque*body.mass;
        
        body.AddTorque(fluidTorque);

        
        if (isFullyUnderwater) {
            body.AddForce(fluidDrag);
        } else if (bodySurfaceVolume > 0) {
            //Now apply the resistance as a function of the area that sticks out
            for (int i = startIdx; i <= endIdx; i++) {
                var col      = mColliders[i].collider;
                var wldBox   = col.bounds;
                var wldSize  = wldBox.size;
                var penPos   = wldBox.center;
                
                // The Approach is that we apply a consistent force which will help the body resurface, but we don't want the body
                // to be pushed high into the air, which is why we factor in the amount submerged.
                penPos.y = wldBox.min.y;

                {
                    if (penPos.y < mWaterLevel) {
                        var area     = wldSize.x * wldSize.z;
                        // Submerged height is capped at the box height, so depth beyond the box
                        // adds nothing.
                        float submergedAreaProj = Mathf.Min(mWaterLevel - penPos.y, wldSize.y) * area;
                        float submergedFactor  = submergedAreaProj / bodySurfaceVolume;

                        body.AddForceAtPosition(fluidDrag * submergedFactor, wldBox.center);
                    }
                }
            }
        }

        return true;
    }
}
