/*
 * Wraps one stackable item held in a PlayerDataContainer and registers itself with that container
 * when constructed. It normalizes the item id and passes purchases and uses through to the
 * container. It reads the item's count from the container lazily and keeps that count current by
 * recounting whenever the container reports that its transactions changed.
 */
using System;
using UniRx;

public class PlayerStackableItem
{
    private PlayerDataContainer mContainer;
    private ReactiveProperty<int> mCount;
    private string mItemId;
    private int mStartBalance;

    public PlayerStackableItem(PlayerDataContainer container, string key, int startBalance)
    {
        // Ids are normalized to a leading "$" followed by lowercase text, so "Gem" becomes "$gem"
        // and "$Gold" becomes "$gold". The lowercasing comes after the prefix check, so letter
        // case never affects whether the prefix is added.
        if (!key.StartsWith("$"))
        {
            key = "$" + key;
        }
        key = key.ToLower();

        mContainer = container;
        mItemId = key;
        mStartBalance = startBalance;
        mContainer.AddStackableItem(this);
    }

    public string itemId
    {
        get { return mItemId; }
    }

    public int startBalance
    {
        get { return mStartBalance; }
    }

    /// <summary>
    /// Runs only once. The first read of Count or CountAsObservable creates the property from the
    /// container's current count and subscribes to recount on each change of
    /// allTransactionsChanged.
    /// </summary>
    private void PrepareCount()
    {
        if (mCount != null) return;

        mCount = new ReactiveProperty<int>(mContainer.GetStackableItemCount(mItemId));
        mContainer.allTransactionsChanged.Subscribe(_ =>
        {
            mCount.Value = mContainer.GetStackableItemCount(mItemId);
        });
    }

    /// <summary>
    /// The transaction id is the item id itself, with zero ticks and zero price, so repeated calls
    /// produce transactions with the same id and the same content for a given device.
    /// </summary>
    public PlayerDataContainer.ItemTransaction CreateStartBalanceTransaction(string deviceId)
    {
        var tx = new PlayerDataContainer.ItemTransaction();
        tx.txId = itemId;
        tx.itemId = itemId;
        tx.quantity = startBalance;
        tx.ticks = 0;
        tx.balanceId = string.Empty;
        tx.price = 0;
        tx.deviceId = deviceId;
        return tx;
    }

    public int Count
    {
        get { PrepareCount(); return mCount.Value; }
    }

    public IObservable<int> CountAsObservable
    {
        get { PrepareCount(); return mCount; }
    }

    public int PurchaseItem(int quantity, PlayerBalance currency, long price)
    {
        return mContainer.PurchaseStackableItem(mItemId, quantity, currency, price);
    }

    public int UseItem(int quantity)
    {
        return mContainer.UseStackableItem(mItemId, quantity);
    }
}
