/*
 * Ties a text label to a road position and shows it as three pooled TextMesh copies across the
 * road, at lanes -4, 0 and 4 and three units up. Spawn creates them once through
 * AutobahnPart.SpawnText. Update moves the label to a new position and replaces its text with
 * StickyText at 0.3 scale until StickyDuration has built up. Despawn returns the meshes to the
 * "Text" pool, so Spawn can run again.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class AutobahnLabel {
	private bool mSpawned = false;
	private float mPosition;
	private string mText;
	
	public string StickyText = "NEW BEST!";
	public float StickyDuration = 3.0f;
	public bool StickToPlayer = true;
	
	/// <summary>
	/// Starts at -1, so Update keeps moving the label until about StickyDuration plus one second of
	/// frame time has built up; with 3.0 that is about 4 seconds.
	/// </summary>
	public float StickyTime = -1.0f;
	public bool Sticked = false;
	
	private List<TextMesh> meshes = new List<TextMesh>();
	
	public AutobahnLabel(float pos, string text) {
		mPosition = pos;
		mText = text;
	}
	
	public float Position {
		get {return mPosition;}
	}
	
	public string Text {
		get {return mText;}
	}
	
	public bool Spawned {
		get {return mSpawned;}
	}
	
	public void Spawn(AutobahnPart part, TextMesh prefab) {
		if(mSpawned) {return;}
		
		// The outer copies get a dash only on their inner side; for text "100" the three read "100
		// -", "- 100 -" and "- 100".
		meshes.Add(part.SpawnText(prefab, mPosition, -4, 3, mText + " -"));
		meshes.Add(part.SpawnText(prefab, mPosition, 0, 3, "- " + mText + " -"));
		meshes.Add(part.SpawnText(prefab, mPosition, 4, 3, "- " + mText));
		
		mSpawned = true;
	}
	
	public void Update(AutobahnPart part, float newPos) {
		Sticked = true;
		StickyTime += Time.deltaTime;
		
		if(StickyTime >= StickyDuration) {
			return;
		}
		
		// The position is stored even before Spawn, so a later Spawn uses the latest position.
		mPosition = newPos;
		
		if(!mSpawned) {
			return;
		}
		
		UpdateText(StickyText, 0.3f);
		part.UpdateText(meshes[0], mPosition, -4, 3);
		part.UpdateText(meshes[1], mPosition, 0, 3);
		part.UpdateText(meshes[2], mPosition, 4, 3);
	}
	
	public void UpdateText(string text, float scale) {
		for(int i=0; i<meshes.Count; i++) {
			TextMesh mesh = meshes[i];
			mesh.text = text;
			mesh.transform.localScale = Vector3.one * scale;
		}
	}
	
	public void Despawn() {
		if(!mSpawned) {return;}
		
		for(int i=0; i<meshes.Count; i++) {
			TextMesh mesh = meshes[i];
			PoolManager.Pools["Text"].Despawn(mesh.transform);
		}
		
		meshes.Clear();
		
		mSpawned = false;
	}
}
