/*
 * Unlocks the item named by keyName at no coin cost, and reports ownership through PlayerData.
 */
using UnityEngine;

[RequireComponent(typeof(StoreItem))]
public class Entitlement : MonoBehaviour
{
    public string keyName;
    public MasterAudio.SoundType unlockSound;

    void Consume(string token)
    {
        if (IsPurchased)
            return;

        // The unlock sound plays only if the unlock succeeded.
        if (PlayerData.Instance.UnlockItemWithCoins(keyName, 0))
            MasterAudio.PlaySound(unlockSound);
    }

    public bool IsPurchased { get { return PlayerData.Instance.IsItemUnlocked(keyName); } }
}
