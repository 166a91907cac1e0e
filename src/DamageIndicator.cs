/*
 * Pooled label; setText writes into the EasyFontTextMesh that Awake fetches.
 */
using UnityEngine;
using PathologicalGames;

public class DamageIndicator : PoolableUnityObject 
{
	public EasyFontTextMesh myText;

		
	void Awake()
	{
		myText = GetComponent<EasyFontTextMesh>();
	}
	
	public void setText(string text)
	{
		myText.Text = text;
	}
}
