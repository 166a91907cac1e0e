using System;
using UnityEngine;
using UniRx;


/// <summary>
/// Any unlockable IAP item must implement this interface.
/// </summary>
public interface IUnlockable
{
    /// <summary>
    /// Each unlockable item must have an ID under which its unlocked state is stored.
    /// </summary>
    string itemId { get; }

    /// <summary>
    /// A key that uniquely identifies this item.
    /// </summary>
    string key { get; }

    /// <summary>
    /// Each unlockable item should have a price.
    /// </summary>
    int price { get; }
}



/// <summary>
/// This is a static interface that takes care of unlocking items.
/// Other classes access the Unlockable methods.
/// </summary>
public static class Unlockable
{
    static readonly Subject<IUnlockable> msOnUnlocked = new Subject<IUnlockable>();
    static readonly Subject<IUnlockable> msOnUnlockFailed = new Subject<IUnlockable>();

    /// <summary>
    /// This event stream is sent whenever an item is later unlocked. (Not after initialization).
    /// </summary>
    public static IObservable<IUnlockable> onUnlocked { get { return msOnUnlocked; } }
    /// <summary>
    /// Emits when a coin unlock is attempted and rejected.
    /// </summary>
    public static IObservable<IUnlockable> onUnlockFailed { get { return msOnUnlockFailed; } }

    /// <summary>
    /// Filters the unlock stream down to items of type T.
    /// </summary>
    public static IObservable<T> onUnlockedItem<T>() where T : class, IUnlockable {
        return msOnUnlocked.Select(item => item as T).Where(item => item != null);
    }


    public static bool IsUnlocked(this IUnlockable unlockable)
    {
        if (unlockable == null) return false;
        // Items with a price of zero or less always count as unlocked, and nothing is stored for
        // them.
        if (unlockable.price <= 0) return true;
        return PlayerData.Instance.IsItemUnlocked(unlockable.itemId);
    }


    public static IObservable<bool> OnceUnlocked(this IUnlockable unlockable)
    {
        if (unlockable == null) return Observable.Return(false);
        if (unlockable.price <= 0) return Observable.Return(true);
        // For free items this is a single-value observable and not a live stream.
        return PlayerData.Instance.GetItemUnlocked(unlockable.itemId);
    }


    public static bool Unlock(this IUnlockable unlockable)
    {
        if (unlockable == null) return false;
        if (unlockable.price <= 0) return true;
        // Items that are already unlocked return true without charging or emitting anything.
        if (IsUnlocked(unlockable) == false)
        {
            var unlockSuccess = PlayerData.Instance.UnlockItemWithCoins(unlockable.itemId, unlockable.price);
            if (unlockSuccess == false)
            {
                msOnUnlockFailed.OnNext(unlockable);
                return false;
            }
            msOnUnlocked.OnNext(unlockable);
            // Syncs only after a successful purchase. Failures are not synchronized.
            PlayerData.Instance.Synchronize();
        }
        return true;
    }
}
