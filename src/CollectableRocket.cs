/*
 * Answers the OnCollected message by giving the player a rocket and playing an optional sound.
 */
using UnityEngine;

public class CollectableRocket : MonoBehaviour
{
    [SerializeField]
    private string m_AudioId;

    private void OnCollected(PlayerCar player)
    {
        player.CollectRocket();

        if (!string.IsNullOrEmpty(m_AudioId))
            AudioController.Play(m_AudioId);
    }
}
