/*
 * Pools floating damage-number labels. SpawnDamageIndicator takes a label from the pool, attaches
 * it under the given parent at an offset and activates that parent. Despawn moves the label back
 * under the manager before returning it to the pool. CreateObjectInstance builds each new label in
 * code as an EasyFontTextMesh with a drop shadow and the game's damage font.
 */
using UnityEngine;

public class DamageIndicatorManager : ObjectPool<DamageIndicatorManager> {	
	public static Font fontForDamageIndicators = null;
	public static Material materialForDamageIndicators = null;
	
	public static DamageIndicator SpawnDamageIndicator( Transform parent, Vector3 offset )
	{
		DamageIndicator damageIndicatorObj = SingletonObject<DamageIndicatorManager>.Instance.SpawnObject() as DamageIndicator;
		
		Transform damageIndicatorObjTransform = damageIndicatorObj.transform;
		// Passing false keeps local values, so the offset and scale below are relative to the
		// parent.
		damageIndicatorObjTransform.SetParent( parent, false );
		damageIndicatorObjTransform.localPosition = offset;
		// The negative x scale mirrors the text horizontally.
		damageIndicatorObjTransform.localScale = new Vector3(-0.25f, 0.25f, 0.25f);
		
		parent.gameObject.SetActive( true );
		
		return damageIndicatorObj;
	}
	
	protected override PoolableUnityObject CreateObjectInstance()
	{
		const int size = 48;
		const float localSize = 4.0f;

		GameObject newInstanceObj = new GameObject("DamageIndicator");
		newInstanceObj.layer = LayerMask.NameToLayer( "DepthElevated" );
		EasyFontTextMesh textMeshObj = newInstanceObj.AddComponent<EasyFontTextMesh>();
		
		textMeshObj.FontSize = size;
		textMeshObj.Size = localSize;
		textMeshObj.Textanchor = EasyFontTextMesh.TEXT_ANCHOR.LowerCenter;
		textMeshObj.Textalignment = EasyFontTextMesh.TEXT_ALIGNMENT.center;		
		textMeshObj.EnableShadow = true;
		// 196/256 gives a shadow alpha of about 0.77.
		textMeshObj.ShadowColor = new Color(0.0f,0.0f,0.0f,196/256.0f);
		textMeshObj.ShadowDistance = new Vector3(0.0f,-1.0f,0.0f);
		
		GameDataManager gameData = SingletonDataObject<GameDataManager>.Active;
		textMeshObj.FontType = gameData.DamageFont;
		textMeshObj.Text = string.Empty;
		
		// DamageIndicator's Awake looks up the text mesh, so it must be added after that mesh.
		DamageIndicator damageIndicatorObj = newInstanceObj.AddComponent<DamageIndicator>();
		return damageIndicatorObj;
	}
	
	public static void Despawn( DamageIndicator damageIndicatorObj )
	{
		// If no manager instance exists, the label is left where it is.
		if( SingletonObject<DamageIndicatorManager>.Instance == null )
			return;
			
		damageIndicatorObj.transform.SetParent(	SingletonObject<DamageIndicatorManager>.Instance.transform, false );
		damageIndicatorObj.gameObject.SetActive( true );
 

		SingletonObject<DamageIndicatorManager>.Instance.DespawnObject( damageIndicatorObj );
	}
}
