/*
 * Shows one of two children, chosen by the bit at index group of a seed. Awake applies seed 0, and
 * UpdateVariant applies a new seed.
 */
using UnityEngine;

public class VariantPart : MonoBehaviour {

	int mSeed;
	public int group;
	public bool additive; //enables both
	public bool negative; //negates the negative so it has the opposite effect of original

	private void Awake() {
		if (transform.childCount != 2) {
			Debug.LogError(gameObject.name + ": VariantPart must have exactly two children!");
			return;
		}
		_UpdateVariant();
	}

	void _UpdateVariant() {
		var tform = transform;
		if (tform.childCount != 2) {
			return;
		}
		// For example, seed 5 (binary 101) with group 2 reads bit 1, so child 1 shows; negative
		// flips the choice, and additive keeps child 0 visible as well.
		var pick = (((mSeed >> group) & 1) != 0);
		if (negative) pick = !pick;
		tform.GetChild(0).gameObject.SetActive(!pick || additive);
		tform.GetChild(1).gameObject.SetActive(pick);
	}

	public void UpdateVariant(int seed) {
		mSeed = seed;
		_UpdateVariant();
	}
}
