/*
 * Spins a coin mesh while the coin is live; when collected, it adds amount times the player's
 * CoinsFact to the player's coin total and plays an optional sound. Spawn and despawn hooks switch
 * the spinning and the animator.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    public float SpinningSpeed = 360f;
    public int amount = 1;

    [SerializeField]
    private string m_AudioId;

    public Transform CoinMesh;

    private Animator anim;

    private void Update()
    {
        if (mActive && CoinMesh != null)
            CoinMesh.Rotate(0f, Time.deltaTime * SpinningSpeed, 0f, Space.World);
    }

    private void OnSpawned()
    {
        mActive = true;
        anim = GetComponent<Animator>();
        if (anim != null)
            anim.Play(0);
    }

    private void OnDespawned()
    {
        mActive = false;
        if (anim != null) 
            anim.StopPlayback();
    }

    /// <summary>
    /// Handles the OnCollected message. With amount 1 and CoinsFact 2, this adds 2 coins; clearing
    /// mActive stops the spin.
    /// </summary>
    private void OnCollected(PlayerCar player)
    {
        player.coinsCollected += amount * player.CoinsFact;

        if (!string.IsNullOrEmpty(m_AudioId))
            AudioController.Play(m_AudioId);
        mActive = false;

        if (anim != null) 
            anim.StopPlayback();
    }

    private bool mActive;
}
