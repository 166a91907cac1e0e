/*
 * Models one pooled road segment: where it starts along the road, its length, its world start pose
 * and either a straight or a circular-arc shape. It converts between road coordinates (distance
 * along the road plus a lane value) and world positions and headings. Init stores the pose and
 * builds a transform around the spawned object, and Reset clears tags, links and lists for reuse.
 * SpawnText, SpawnCollectable and SpawnCone use GetCarPosition and GetCarRotation to place pooled
 * objects on the segment. Despawn returns collectables to their pool and marks decor as ready to
 * despawn.
 */
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

public class AutobahnPart : ISimpleReusable
{
    /// <summary>
    /// World width of each lane beyond the first offset; GetRelPosX adds one of these per lane past
    /// ±1.
    /// </summary>
    public static readonly float LaneWidth = 3.65f;

    //Tag data
    public bool curved = false;

    public bool dummy = false;
    public float curveDegree = 0;
    public float centerHeight = 0.75f;
    public bool isOpen = false;
    public bool isBridge = false;

    //distane between start position and part center
    private float mCenterOffset = 0;
    private int mId;
    public AutobahnPart Next = null;
    public AutobahnPart Prev = null;
    public bool Removed = false;
    private float mStart;
    private float mLength;
    private Vector3 mStartPos;
    private Quaternion mRotation;
    private GameObject mObject;
    private Vector3 mObjectPos;
    /// <summary>
    /// World transform at the object's position with the part's rotation; the inverse maps world
    /// points into part-local space for GetBahnPosition and GetCarSteering.
    /// </summary>
    private Matrix4x4 mTransform, mInvTransform;
    private List<Collectable> mCollectables = new List<Collectable>();
    private List<Transform> mTrees = new List<Transform>();
    private List<Decor> mDecor = new List<Decor>();

    // ISimpleReusable

    public void Init(int id, float start, float len, Vector3 startPos, Quaternion rotation, GameObject obj)
    {
        mId = id;
        mStart = start;
        mLength = len;
        mStartPos = startPos;
        mRotation = rotation;
        mObject = obj;
        mObjectPos = obj.transform.position;
        // Straight-line distance from start to object; on a straight part this is how far the
        // object sits along the part, and local z is shifted by it so the start lies at z = 0.
        mCenterOffset = (obj.transform.position - startPos).magnitude;

        mTransform = Matrix4x4.TRS(obj.transform.position, rotation, Vector3.one);
        mInvTransform = mTransform.inverse;

        // Cleared so SpawnCollectable and SpawnCone work again after the part is reused.
        Removed = false;
    }

    /// <summary>
    /// Start, length, pose and transforms are left as they are; the next Init overwrites them.
    /// </summary>
    public void Reset()
    {
        mCollectables.Clear();
        mTrees.Clear();
        mDecor.Clear();
        
        //tags
        curved = false;
        dummy = false;
        curveDegree = 0;
        centerHeight = 0.75f;
        isOpen = false;
        isBridge = false;
        
        mObject = null;

        Prev = null;
        Next = null;
    }

    public int Id
    {
        get { return mId; }
    }

    public float Start
    {
        get { return mStart; }
    }

    public float Length
    {
        get { return mLength; }
    }

    public Vector3 StartPos
    {
        get { return mStartPos; }
    }

    public Quaternion Rotation
    {
        get { return mRotation; }
    }

    public GameObject Object
    {
        get { return mObject; }
    }

    public float GetBahnPosition(Vector3 pos, out float relX)
    {
        Vector3 relPos = mInvTransform.MultiplyPoint(pos);

        // Local z is measured from the object's origin; adding the offset measures it from the
        // part's start.
        relPos.z += mCenterOffset;

        float result;
        if (curved)
        {
            // Centre-line radius R = 180·L/(π·curveDegree), the length divided by the sweep in
            // radians; 90° over length 15 gives R ≈ 9.55. R takes the sign of curveDegree.
            float R = ((2f / Mathf.PI) / curveDegree * 90f) * mLength;
            // Angle swept around the arc centre at local (R, 0); dividing by the full sweep turns
            // it into a fraction of the part's length.
            float ang = Mathf.Atan2(relPos.z, Mathf.Abs(R - relPos.x));
            result = mStart + mLength * (ang / (Mathf.Abs(curveDegree) * Mathf.Deg2Rad));

            Vector2 rel2D = new Vector2(relPos.z, R - relPos.x);

            float r = Mathf.Abs(R);
            // Lateral offset is the centre-line radius minus the point's distance from the centre,
            // signed by the curve direction.
            relX = (r - rel2D.magnitude) * Mathf.Sign(curveDegree);
        }
        else
        {
            result = Start + relPos.z;
            relX = relPos.x;
        }

        return result;
    }

    /// <summary>
    /// Same mapping as the overload above, without working out the lateral offset.
    /// </summary>
    public float GetBahnPosition(Vector3 pos)
    {
        Vector3 relPos = mInvTransform.MultiplyPoint(pos);

        relPos.z += mCenterOffset;

        float result;
        if (curved)
        {
            float R = ((2f / Mathf.PI) / curveDegree * 90f) * mLength;
            float ang = Mathf.Atan2(relPos.z, Mathf.Abs(R - relPos.x));
            result = mStart + mLength * (ang / (Mathf.Abs(curveDegree) * Mathf.Deg2Rad));
        }
        else
        {
            result = Start + relPos.z;
        }

        return result;
    }

    /// <summary>
    /// Lane values inside (-1, 1) scale linearly to ±4.85; each lane beyond that adds LaneWidth.
    /// Lane 0.5 gives 2.425, lane 2 gives 8.5 and lane -1.5 gives -6.675.
    /// </summary>
    public static float GetRelPosX(float lane)
    {
        float absLane = 4.85f;

        float relX;
        if (lane <= -1)
        {
            relX = -absLane - (-1 - lane) * LaneWidth;
        }
        else if (lane < +1)
        {
            relX = lane * absLane;
        }
        else
        {
            relX = absLane + (lane - 1) * LaneWidth;
        }

        return relX;
    }
    
    public Vector3 GetCarPosition(float pos, float lane)
    {
        float relX = GetRelPosX(lane);

        if (curved)
        {
            // Radius for this lane: lanes offset toward the centre get a smaller radius, so all
            // lanes share the centre at (R, 0).
            float R = ((2f / Mathf.PI) / curveDegree * 90f) * mLength - relX;
            // Angle grows linearly from 0 at the part's start to curveDegree at its end.
            float ang = ((pos - mStart) / mLength) * curveDegree * Mathf.Deg2Rad;

            // Point on a circle around the shared centre, starting at (relX, 0); curved parts are
            // measured from mStartPos, not from the object.
            return mStartPos + mRotation * new Vector3((1f - Mathf.Cos(ang)) * R + relX, 0, Mathf.Sin(ang) * R);
        }
        else
        {
            if (dummy)
            {
                // Dummy parts measure distance from the start position.
                return mStartPos + mRotation * new Vector3(relX, 0, pos - mStart);
            }

            // Other straight parts measure from the object's position, so pos == mStart lies
            // mCenterOffset behind the object.
            float relZ = pos - mStart - mCenterOffset;

            return mObjectPos + mRotation * new Vector3(relX, 0, relZ);
        }
    }

    /// <summary>
    /// Same as GetCarPosition, with bahnPos.x as the lane and bahnPos.y as the road distance.
    /// </summary>
    public Vector3 GetAbsolutePosition(Vector2 bahnPos)
    {
        float pos = bahnPos.y;
        float relX = GetRelPosX(bahnPos.x);

        if (curved)
        {
            float R = ((2f / Mathf.PI) / curveDegree * 90f) * mLength - relX;
            float ang = ((pos - mStart) / mLength) * curveDegree * Mathf.Deg2Rad;

            return mStartPos + mRotation * new Vector3((1f - Mathf.Cos(ang)) * R + relX, 0, Mathf.Sin(ang) * R);
        }
        else
        {
            if (dummy)
            {
                return mStartPos + mRotation * new Vector3(relX, 0, pos - mStart);
            }

            float relZ = pos - mStart - mCenterOffset;

            return mObjectPos + mRotation * new Vector3(relX, 0, relZ);
        }
    }
    
    public float GetCarSteering(float L, Vector3 pos)
    {
        if (curved)
        {
            Vector3 relPos = mInvTransform.MultiplyPoint(pos);

            relPos.z += mCenterOffset;

            float R = ((2f / Mathf.PI) / curveDegree * 90f) * mLength;
            // Signed distance from the arc centre, used as the turning radius; the result is the
            // angle whose sine is L over that radius. Straight parts return 0.
            float r = ((new Vector2(relPos.x, relPos.z) - new Vector2(R, 0)).magnitude) * Mathf.Sign(curveDegree);
            return Mathf.Asin(L / r) * Mathf.Rad2Deg;
        }

        return 0.0f;
    }

    public Quaternion GetCarRotation(float pos)
    {
        if (curved)
        {
            // Heading turns linearly along the part; halfway through a 90° part this gives 45°.
            float steering = ((pos - mStart) / mLength) * curveDegree;

            return mRotation * Quaternion.Euler(0, steering, 0);
        }
        else
        {
            return mRotation;
        }
    }

    public Vector3 GetCarDirection(float pos)
    {
        return GetCarRotation(pos) * Vector3.forward;
    }

    public void UpdateCamera(GameObject camera, Vector3 carPos, float pos, float lane, bool setRotation, float cameraDistance)
    {
        if (camera == null)
        {
            return;
        }

        // Moves the camera's parent, so the camera must have one; its current world y is reused as
        // the height part of the offset.
        Transform cameraOrigin = camera.transform.parent;

        Quaternion carRotation = GetCarRotation(pos);

        cameraOrigin.position = carPos + carRotation * new Vector3(0, cameraOrigin.position.y, cameraDistance);

        if (setRotation)
        {
            // Tilts the view 33° about the car's x axis.
            cameraOrigin.rotation = carRotation * Quaternion.Euler(33f, 0, 0);
        }
    }

    public TextMesh SpawnText(TextMesh prefab, float pos, float lane, float vOff, string text)
    {
        Vector3 worldPos = GetCarPosition(pos, lane);
        worldPos.y += vOff;
        Quaternion rot = GetCarRotation(pos);

        // Uses the "Text" pool, the same pool AutobahnLabel.Despawn returns these meshes to.
        TextMesh mesh = PoolManager.Pools["Text"].Spawn(prefab.transform, worldPos, rot).GetComponent<TextMesh>();
        mesh.text = text;

        return mesh;
    }

    public void UpdateText(TextMesh mesh, float pos, float lane, float vOff)
    {
        Vector3 worldPos = GetCarPosition(pos, lane);
        worldPos.y += vOff;
        Quaternion rot = GetCarRotation(pos);

        Transform trans = mesh.transform;
        trans.position = worldPos;
        trans.rotation = rot;
    }

    public Collectable SpawnCollectable(Collectable prefab, float pos, Lane l)
    {
        // A part marked Removed spawns nothing and returns null.
        if (Removed)
        {
            return null;
        }

        // Without a lane the object goes to lane 0, the centre line.
        int ln = l == null ? 0 : l.LaneId;
        Vector3 worldPos = GetCarPosition(pos, ln);
        Quaternion rot = GetCarRotation(pos);
        // Height comes from the prefab's own y, not from the road.
        worldPos.y = prefab.transform.position.y;

        Collectable collectable = Autobahn.Instance.CollectablesPool.Spawn(prefab.transform, worldPos, rot).GetComponent<Collectable>();
        mCollectables.Add(collectable);

		Lane.Entry<Collectable> entry = null;
		if(l != null) {
			entry = l.Collectables.SpawnEntry();
			// The entry is centred on pos; at pos 100 and length 2 it starts at 99 with length 2.
			entry.Init(l, pos - collectable.length * 0.5f, collectable.length, collectable);
			l.Collectables.Insert(entry);
		}
		
		// The entry is null when no lane was given.
		collectable.Init(this, entry);

        return collectable;
    }

    public Collectable SpawnCone(float pos, Lane l, GameObject conePrefab)
    {
        if (Removed)
        {
            return null;
        }

        // Random.Range with ints gives 0 to 3, so one roll in four puts the cone midway between
        // lanes -1 and +1.
        int t = Random.Range(0, 4);

        int ln = l == null ? 0 : l.LaneId;
        Vector3 worldPos;

        if (t > 2)
        {
            worldPos = GetCarPosition(pos, -1.0f);
            worldPos = (worldPos + GetCarPosition(pos, +1.0f)) / 2.0f;
        }
        else
        {
            worldPos = GetCarPosition(pos, ln);
        }
        Quaternion rot = GetCarRotation(pos);

        worldPos.y = conePrefab.transform.position.y;

        Collectable collectable = Autobahn.Instance.CollectablesPool.Spawn(conePrefab.transform, worldPos, rot).GetComponent<Collectable>();
        mCollectables.Add(collectable);

		Lane.Entry<Collectable> entry = null;
		if(l != null) {
			entry = l.Collectables.SpawnEntry();
			entry.Init(l, pos - collectable.length * 0.5f, collectable.length, collectable);
			l.Collectables.Insert(entry);
		}
		
		collectable.Init(this, entry);

        return collectable;
    }

    public void RemoveCollectable(Collectable c)
    {
        // Only drops it from this part's list; it stays spawned.
        mCollectables.Remove(c);
    }

    private void DespawnCollectables()
    {
        SpawnPool pool = Autobahn.Instance.CollectablesPool;

        for (int i = 0; i < mCollectables.Count; ++i)
        {
            Collectable collectable = mCollectables[i];
            // Each collectable is released from the part before it returns to the pool.
            collectable.ReleaseFromPart();
            pool.Despawn(collectable.transform);
        }

        mCollectables.Clear();
    }
	
	private void DespawnDecor() {
		
		for(int i=0; i<mDecor.Count; ++i) {
			Decor d = mDecor[i];
			if(d != null) {
				// Decor is only marked as allowed to despawn, and null entries are skipped.
				d.CanDespawn = true;
			}
		}
		
		mDecor.Clear();
    }

    /// <summary>
    /// Trees and Prev/Next links are untouched here; Reset clears them.
    /// </summary>
    public void Despawn()
    {
        DespawnCollectables();
        DespawnDecor();
    }
}
