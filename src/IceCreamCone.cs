/*
 * A pooled ice cream cone pickup. It spins while spawned and, when collected, pays coins scaled by
 * the player's CoinsFact, counts a cone, plays a sound and shows floating text.
 */
using System.Collections;

using UnityEngine;

using PathologicalGames;

public class IceCreamCone : MonoBehaviour
{
	[SerializeField]
	string m_AudioId;

	public int amount = 10;

	public CoinsEarnedText	coinsEarnedText;
	public Transform		ConeMesh;

	public float SpinningSpeed = 360;

	bool mActive;

	IEnumerator UpdateLoop()
	{
		while (mActive)
		{
			// Rotation follows the yield, so one more turn can happen after mActive is cleared.
			yield return null;
			if (ConeMesh != null)
			{
				ConeMesh.Rotate (0, Time.deltaTime * SpinningSpeed, 0, Space.World);
			}
		}
	}

	void OnSpawned()
	{
		mActive = true;
		StartCoroutine (UpdateLoop ());
	}

	void OnDespawned()
	{
		mActive = false;
	}

	void OnCollected(PlayerCar player)
	{
        // Example: amount 10 and CoinsFact 3 pay 30 coins, and the floating text shows the same
        // value.
        player.coinsCollected += amount * player.CoinsFact;

        PlayerData.Instance.ConesCollected.AddAmount(1);

        AudioController.Play(m_AudioId, transform.position, null);

		CoinsEarnedText inst = PoolManager.Pools ["Text"].Spawn (coinsEarnedText.transform).GetComponent<CoinsEarnedText>();
        inst.Init(amount * player.CoinsFact, player.car.meshTransform, new Vector3(0, 5, 0));
		mActive = false;
    }
}
