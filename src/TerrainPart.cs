/*
 * Streams a repeating terrain segment. Start skins the terrain, hides the source containers and
 * moves every terrain and tree child under a generated "current" root, then places a "next" root
 * one finalTransform step further. Every cullingInterval seconds CullTerrain compares each part's
 * distance from the camera at both roots. Parts out of cullingDistance at both roots are hidden,
 * and the rest go under the nearer root and get that root's variant seed. When no visible part is
 * nearer the current root and at least one is nearer the next one, the next root becomes current,
 * a new next root is built, and emptied old roots are destroyed. Seeds are cached per root index,
 * so GetSeed(n) is stable for the component's lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class TerrainPart : MonoBehaviour {

	public static readonly string RootTag = "TerrainRoot";

	public GameObject	parts;
	/// <summary>
	/// Each root is placed by composing this local pose onto the previous root's local pose.
	/// </summary>
	public Transform	finalTransform;		// Transform relative to start of this TerrainPart needed to get to the start of the next TerrainPart
	
	public float		cullingDistance = 300.0f;
	public float		shadowDistance = 150.0f;

	private Matrix4x4	mPartTransform;
	public Vector3		centerOffset = Vector3.zero;

	/// <summary>
	/// Entry i sets the chance that bit (i &amp; 31) of a generated seed is 1.
	/// </summary>
	public List<float>	groupFactors = new List<float>();
	public Transform	trees;
	public Transform	terrain;
	public bool			disableTrees;

	private Transform		mCurTransform;
	private Transform		mNextTransform;
	private int				mTerrainPartCount;
	private int 			mTransformId;
	private List<int>		mSeeds = new List<int>();
	private Transform[]		mParts;
	private Vector3[]		mCurCenter;
	private Vector3[]		mNextCenter;
	
	/// <summary>
	/// Roots that were current earlier, kept until their last part has moved away.
	/// </summary>
	private LinkedList<Transform>	mPastTransforms = new LinkedList<Transform>();

	private Renderer		mClosestPart = null;

	private static readonly float cullingInterval = 0.5f;
	/// <summary>
	/// Static, so every TerrainPart draws its base seeds from the same generator.
	/// </summary>
	private static System.Random msSeedGenerator = new System.Random();

	private int mCurSeed;
	private int mNextSeed;

	private int RandomSeed()
	{
		// Bits not covered by groupFactors keep their random values from Next().
		int seed = msSeedGenerator.Next();

		for( int i = 0; i < groupFactors.Count; ++i )
		{
			// Random.value is in [0,1], so factor 0 never sets the bit and factor 1 nearly always
			// does; with {0.25}, bit 0 is set about a quarter of the time. More than 32 factors
			// wrap, and later ones overwrite earlier bits.
			if( groupFactors[i] > UnityEngine.Random.value )
				seed = seed | (1 << (i & 31));
			else
				seed = seed & ~(1 << (i & 31));
		}

		return seed;
	}

	public int GetSeed( int n )
	{
		if( n < 0 )
			return 0;
		
		// Fills the cache lazily in index order: GetSeed(3) on an empty list generates four seeds
		// and later calls return the same values.
		while( mSeeds.Count <= n )
			mSeeds.Add( RandomSeed() );
		
		return mSeeds[n];
	}
	
	/// <summary>
	/// Runs as a coroutine. Setup happens once, then the loop culls every cullingInterval seconds
	/// until the object is destroyed.
	/// </summary>
	IEnumerator Start()
	{
		TerrainSkinner		skinner = terrain.GetComponent<TerrainSkinner>();
		
		if( (skinner != null) )
		{
			skinner.SkinTerrain();
		}
		
		// Only the original containers are hidden. Their children are moved out below and switched
		// back on one by one by CullTerrain.
		parts.SetActive( false );
		trees.gameObject.SetActive( false );
		terrain.gameObject.SetActive( false );
		
		GameObject			obj = new GameObject( "Root.0" );
		
		obj.tag = RootTag;
		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;

		mCurTransform = obj.transform;
		mCurSeed = GetSeed( 0 );
		mTransformId = 1;
		
		// Terrain parts fill mParts first, so an index below this count marks a terrain part, the
		// only kind that can receive shadows.
		mTerrainPartCount = terrain.childCount;
		
		int					terrainPartCount = terrain.childCount;
		int					treePartCount = disableTrees ? 0 : trees.childCount;
		
		mParts = new Transform[ terrainPartCount + treePartCount ];
		mCurCenter = new Vector3[ mParts.Length ];
		mNextCenter = new Vector3[ mParts.Length ];

		int					destIndex = 0;

		for( int i = 0; i < terrainPartCount; ++i )
		{
			Transform		part = terrain.GetChild( i );

			Renderer		renderer = part.GetComponent<Renderer>();

			if( renderer != null )
				renderer.receiveShadows = false;

			mParts[ destIndex++ ] = part;
		}

		for( int i = 0; i < treePartCount; ++i )
			mParts[ destIndex++ ] = trees.GetChild( i );

		for( int i = 0; i < destIndex; ++i )
		{
			Transform		part = mParts[i];

			part.gameObject.SetActive( false );
			
			part.parent = mCurTransform;
		}

		UpdateCurCenter();

		CreateNextTransform();
		
		if( finalTransform != null )
		{
		}
		
		while( true )
		{
			this.CullTerrain();
			yield return new WaitForSeconds(cullingInterval);
		}
	}
	
	private void UpdateCurCenter()
	{
		for( int i = 0; i < mParts.Length; ++i )
			mCurCenter[i] = (mCurTransform.position + (mCurTransform.rotation * (mParts[i].localPosition + this.centerOffset)));
	}
	
	public void MoveParts()
	{
		// Moves the parts container forward by one finalTransform step in its own local space, the
		// same step used between roots.
		parts.transform.localPosition = parts.transform.localPosition + (parts.transform.localRotation * finalTransform.localPosition);
		parts.transform.localRotation = parts.transform.localRotation * finalTransform.localRotation;
	}
	
	private void CreateNextTransform()
	{
		bool			pseudo = false;
		
		GameObject		obj = new GameObject(string.Format("Root.{0}", mTransformId));
		obj.tag = RootTag;
		
		Transform		trans = obj.transform;
		
		// Example: with the current root at the origin and finalTransform at (0,0,100) with a 10°
		// yaw, the next root sits at (0,0,100) yawed 10°. The root after that is yawed 20°.
		Vector3			globalOffset = mCurTransform.localPosition + (mCurTransform.localRotation * finalTransform.localPosition);
		Quaternion		globalRotation = mCurTransform.localRotation * finalTransform.localRotation;

		if( pseudo )
		{
			globalOffset = mCurTransform.localPosition;
			globalRotation = mCurTransform.localRotation * finalTransform.localRotation * finalTransform.localRotation;
		}
		
		trans.parent = this.transform;
		trans.localPosition = globalOffset;
		trans.localRotation = globalRotation;
		
		mNextTransform = trans;
		// The seed is tied to the root index, so parts shown under the same root always get the
		// same variant.
		mNextSeed = GetSeed( mTransformId );
		mTransformId++;

		for( int i = 0; i < mParts.Length; ++i )
		{
			trans = mParts[i];

			// Uses the same formula as UpdateCurCenter. Part local offsets stay the same under
			// either root, so these are the centres each part would have there.
			mNextCenter[i] = mNextTransform.position + (mNextTransform.rotation * (trans.localPosition + this.centerOffset));
		}
	}
	
	private void CullTerrain()
	{
		Vector3			cameraPos = GameCamera.mainCamera.transform.position;
		
		// Squared distances avoid a square root. For example, 300 becomes 90000.
		float			cullingSq = cullingDistance * cullingDistance;
		float			shadowSq = shadowDistance * shadowDistance;
		
		Renderer		closestPart = null;

		bool			createNext = false;
		bool			runCur = false;
		int				terrainLength = (mParts != null) ? mParts.Length : 0;

		for( int i = 0; i < terrainLength; ++i )
		{
			Transform	trans = mParts[i];

			Vector3		deltaC = mCurCenter[i] - cameraPos;
			float		curDistSq = deltaC.sqrMagnitude;
			float		nextDistSq = (mNextCenter[i] - cameraPos).sqrMagnitude;

			// A part is hidden only when it is out of range at both roots.
			if( (curDistSq > cullingSq) && (nextDistSq > cullingSq) )
			{
				// Hide the part 
				trans.gameObject.SetActive( false );
			}
			else
			{
				float		distSq;
				Transform	newParent = null;
				int			seed = 0;

				// Decide which transform we're closer to
				if( nextDistSq < curDistSq )
				{
					distSq = nextDistSq;
					createNext = true;
					newParent = mNextTransform;
					seed = mNextSeed;
				}
				else
				{
					distSq = curDistSq;
					runCur = true;
					newParent = mCurTransform;
					seed = mCurSeed;
				}

				bool		isNew = false;

				// Set it to the closest transform 
				if( trans.parent != newParent )
				{
					Vector3 localPos = trans.localPosition;
					Quaternion localRot = trans.localRotation;
					
					// Setting parent keeps the world pose, so the saved local pose is restored.
					// This moves the part to the same offset in the new root's segment.
					trans.parent = newParent;
					trans.localPosition = localPos;
					trans.localRotation = localRot;
					isNew = true;
				}
				
				// Activate it if it is not yet active
				if( !trans.gameObject.activeSelf )
				{
					trans.gameObject.SetActive( true );

					isNew = true;
				}

				// Variants are refreshed only when a part changes root or becomes visible, not on
				// every pass.
				if( isNew )
				{
					VariantPart		part = trans.GetComponent<VariantPart>();
					
					if( part != null )
						part.UpdateVariant(seed);
				}

				if( (i < mTerrainPartCount) && (distSq < shadowSq) )
				{
					// Shrinking the threshold makes later parts win only if they are nearer still,
					// so the nearest terrain part within shadowDistance ends up in closestPart.
					shadowSq = distSq;
					closestPart = trans.GetComponent<Renderer>();
				}
			}
		}

		// Shadow flags are touched only when the nearest part changes. The old part is turned off
		// before the new one is turned on.
		if( closestPart != mClosestPart )
		{
			if( mClosestPart != null )
				mClosestPart.receiveShadows = false;

			if( closestPart != null )
				closestPart.receiveShadows = true;

			mClosestPart = closestPart;
		}

		// Create the next terrain transform if we're closer to the next transform
		if( createNext && !runCur )
		{
			// Move the current forward
			this.mPastTransforms.AddLast( this.mCurTransform );
			this.mCurTransform = this.mNextTransform;
			this.mCurSeed = this.mNextSeed;

			// The centre arrays are swapped rather than copied. The next centres are already
			// correct for the new current root, and CreateNextTransform then overwrites the old
			// array.
			Vector3[]		tmpCur = this.mCurCenter;
			this.mCurCenter = this.mNextCenter;
			this.mNextCenter = tmpCur;

			// Create new next transform.
			this.CreateNextTransform();
		}

		// Delete past terrain transforms that have no parts left
		{
			var e = this.mPastTransforms.First;

			while( e != null )
			{
				// The next node is saved first because Remove unlinks e.
				var next = e.Next;

				if( (e.Value.childCount == 0) )
				{
					Destroy( e.Value.gameObject );
					this.mPastTransforms.Remove( e );
				}

				e = next;
			}
		}
		
	}
	
	public void GetParts(LinkedList<AutobahnPartSpawnInfo> pOut)
	{
		bool		reverse = false;

		var			parentTrans = this.parts.transform;
		
		// i is the last child index, so c visits children 0 through childCount-1 in order.
		// Children without AutobahnPartInfo are skipped.
		for( int i = parentTrans.childCount - 1, c = 0; c <= i; ++c )
		{
			int		cIndex = reverse ? ((i - c)) : c;

			var		childTrans = parentTrans.GetChild( cIndex );
			var		partInfo = childTrans.GetComponent<AutobahnPartInfo>();
			
			if( partInfo != null )
			{
				var		spawnInfo = new AutobahnPartSpawnInfo(partInfo);
				if( spawnInfo.curved )
				{
					if( reverse )
					{
						spawnInfo.curveDegree = -spawnInfo.curveDegree;
					}
				}
				pOut.AddLast(spawnInfo);
			}
		}
	}
	public void GetParts( List<RoadSystem.RoadPartInfo> pOut )
	{
		var			parentTrans = this.parts.transform;
		
		for( int i = parentTrans.childCount - 1, c = 0; c <= i; ++c )
		{
			var		childTrans = parentTrans.GetChild( c );
			var		partInfo = childTrans.GetComponent<AutobahnPartInfo>();
			
			if( partInfo != null )
			{
				RoadSystem.RoadPartInfo		info = new RoadSystem.RoadPartInfo();
				
				info.curved = partInfo.curved;
				// Casts truncate toward zero, so a length of 12.9 becomes 12. Straight parts
				// always get curveDegree 0.
				info.length = (int) partInfo.length;
				info.curveDegree = info.curved ? (int) partInfo.curveDegree : 0;

				pOut.Add(info);
			}
		}
	}
}
