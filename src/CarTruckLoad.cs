/*
 * Shows one car, picked at random by weight, as a pooled mesh parented to this transform, and
 * replaces it with a live crashing car on the first crash. OnSpawned resets the crash flag, picks
 * a prefab and builds its mesh, while OnDespawned returns the mesh and clears the prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarTruckLoad : MonoBehaviour {

	public List<Car> cars = null;
	/// <summary>
	/// Weights matched to cars by index; a positive entry overrides that car's own carSpawnFact.
	/// </summary>
	public List<float> spawnFacts = null;
	
	[HideInInspector]
	public CarMeshPool.MeshInstance mCarMesh = null;
	
	[HideInInspector]
	public Car mCarPrefab = null;
	
	private bool mHasCrashed = false;
	
	private void DestroyMesh() {
		if (mCarMesh != null) {
			CarMeshPool.Instance.Despawn(mCarMesh);
			mCarMesh = null;
		}
	}
	
	private void CreateMesh() {
		DestroyMesh();
		if (CarMeshPool.Instance == null || mCarPrefab == null || mCarPrefab.meshTransform == null) {
			return;
		}
		var tf = transform;
		mCarMesh = CarMeshPool.Instance.Spawn(mCarPrefab, tf.position, tf.rotation);
		if (mCarMesh != null) {
			// Pooled mesh instances take the chosen prefab's scale here.
			mCarMesh.mesh.localScale = mCarPrefab.transform.localScale;
			mCarMesh.mesh.parent = tf;
		}
	}
	
	private void PickCar() {
		float total = 0f;
		for (int i = 0; i < cars.Count; ++i) {
			if (cars[i] == null) {
				continue;
			}
			var newFact = cars[i].carSpawnFact;
			if (i < spawnFacts.Count && spawnFacts[i] > 0f) {
				newFact = spawnFacts[i];
			}
			total += newFact;
		}
		// With weights 1 and 3 (total 4), a value of 0.5 stops at car 0, while 2.0 passes car 0's
		// total of 1 and lands on car 1.
		var randomValue = Random.value * total;
		float currTotal = 0f;
		Car currCar = null;
		for (int i = 0; i < cars.Count; ++i) {
			if (randomValue < currTotal) {
				break;
			}
			if (cars[i] == null) {
				continue;
			}
			currCar = cars[i];
			var newFact = currCar.carSpawnFact;
			if (i < spawnFacts.Count && spawnFacts[i] > 0f) {
				newFact = spawnFacts[i];
			}
			currTotal += newFact;
		}
		mCarPrefab = currCar;
	}
	
	private void OnCrashed(Car parentCar) {
		// Only the first crash spawns a replacement car.
		if (mHasCrashed) {
			return;
		}
		mHasCrashed = true;
		DestroyMesh();
		if (mCarPrefab == null) {
			return;
		}
		var tf = transform;
		var spawned = Autobahn.Instance.VehiclesPool.Spawn(mCarPrefab.transform, tf.position, tf.rotation);
		if (parentCar.tag == "Player") {
			Hackervan.SetTagRecursively(spawned.gameObject, "Decor");
			StartCoroutine(Hackervan.WaitAndSetTag(1.0f, spawned.gameObject, "Untagged"));
			GameObject.DestroyImmediate(transform.GetChild(0).gameObject);			
		}
		var car = spawned.GetComponent<Car>();
		car.InitWithCrash(Autobahn.Instance, parentCar.Velocity, 0f);
	}
	
	private void OnSpawned() {
		mHasCrashed = false;
		PickCar();
		CreateMesh();
	}
	
	private void OnDespawned() {
		DestroyMesh();
		mCarPrefab = null;
	}
}
