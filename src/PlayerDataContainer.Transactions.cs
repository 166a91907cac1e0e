using System.Collections.Generic;

public partial class PlayerDataContainer
{
  /// <summary>
  /// Replaces the transactions with txs, keeping one transaction per txId: the one with the newest
  /// ticks, the first of equal ones. LoadFromBinary passes the current transactions followed by the
  /// loaded ones, so a purchase present in both copies counts once, and a stack added to since the
  /// save keeps its newer quantity.
  /// </summary>
  private void SetTransactions(List<ItemTransaction> txs)
  {
    var indexById = new Dictionary<string, int>();
    var merged = new List<ItemTransaction>();
    foreach (var tx in txs)
    {
      int index;
      if (indexById.TryGetValue(tx.txId, out index))
      {
        if (tx.ticks > merged[index].ticks)
        {
          merged[index] = tx;
        }
      }
      else
      {
        indexById.Add(tx.txId, merged.Count);
        merged.Add(tx);
      }
    }
    mItemTransactions.Value = merged.ToArray();
  }
}
