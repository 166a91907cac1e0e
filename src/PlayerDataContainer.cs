/*
 * Keeps a player's saved state: registered data entries (balances, statistics, values, unions),
 * stackable item definitions, loose extra key/value pairs and a list of item transactions held in
 * a reactive property so observers see changes. Unlock and stackable-item methods write
 * transactions, and unlocked state and stack counts are recomputed by summing transaction
 * quantities. SaveToBinary flattens everything into comma-separated key/value pairs, compresses
 * them and prefixes a magic byte, a version byte and an MD5 of the payload; LoadFromBinary
 * verifies such a buffer and merges it back. A set of reset device ids, filled by Reset or by
 * loaded data, strips entries and transactions recorded by those devices.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using UnityEngine;
using UniRx;

public partial class PlayerDataContainer
{
  /// <summary>
  /// One unlock or purchase record. It is not a registered data entry and is serialized on its own
  /// under the "txi" key.
  /// </summary>
  public class ItemTransaction
  {
    public string txId;
    public string itemId;
    public int quantity;
    /// <summary>
    /// PurchaseStackableItem orders this device's records by these ticks to find the newest one.
    /// </summary>
    public long ticks;
    public string balanceId;
    public long price;
    /// <summary>
    /// ApplyResetDevices drops records whose device is in the reset set.
    /// </summary>
    public string deviceId;
    /// <summary>
    /// Written after the seven fixed fields and may itself contain semicolons.
    /// </summary>
    public string extraData;


    public ItemTransaction()
    {

    }

    // txId;itemId;quantity;ticks;balanceId;price;deviceId
    public string ToDataString()
    {
      string[] items = {
        txId,
        itemId,
        quantity.ToString(),
        ticks.ToString(),
        balanceId,
        price.ToString(),
        deviceId,
      };

      string ret = string.Join(";", items);
      // An empty extraData is left out, so it reloads as null rather than as an empty string.
      if (!string.IsNullOrEmpty(extraData))
      {
        ret += ";" + extraData;
      }

      return ret;
    }

    public static ItemTransaction FromDataString(string dataString)
    {
      if (string.IsNullOrEmpty(dataString)) { return null; }

      // Fields from index 7 on are rejoined with ';'. For example,
      // "t1;sword;1;500;gold;20;devA;x;y" yields extraData "x;y".
      string[] items = dataString.Split(new char[] { ';' });
      // Fewer than seven fields gives null, which LoadFromBinary skips. A non-numeric quantity,
      // ticks or price makes Parse throw instead, and that loses the whole "txi" pair in
      // LoadFromBinary.
      if (items.Length < 7) { return null; }

      return new ItemTransaction
      {
        txId = items[0],
        itemId = items[1],
        quantity = int.Parse(items[2]),
        ticks = long.Parse(items[3]),
        balanceId = items[4],
        price = long.Parse(items[5]),
        deviceId = items[6],
        extraData = (items.Length <= 7 ? null : string.Join(";", (items.Skip(7)).ToArray())),
      };
    }

    public static string NewTransactionId()
    {
      // The "N" format is 32 hex digits with no hyphens, so the id never contains the ',' or ';'
      // separators.
      return Guid.NewGuid().ToString("N");
    }
  };

 // internal data for saving/loading
  private Dictionary<string, IPlayerDataEntry> mData = new Dictionary<string, IPlayerDataEntry>();
  /// <summary>
  /// Keyed by keyName exactly, but FindBalanceObject and GetBalance look up a lowercased key.
  /// </summary>
  private Dictionary<string, PlayerBalance> mBalances = new Dictionary<string, PlayerBalance>();
  private Dictionary<string, PlayerStatistic> mStatistics = new Dictionary<string, PlayerStatistic>();
  private Dictionary<string, PlayerUnion> mUnions = new Dictionary<string, PlayerUnion>();
  /// <summary>
  /// Stackable items are not added to mData, so their counts exist only as transactions.
  /// </summary>
  private Dictionary<string, PlayerStackableItem> mStackableItems = new Dictionary<string, PlayerStackableItem>();

  /// <summary>
  /// Pairs from a loaded buffer whose key matched nothing else. They are saved back verbatim, so
  /// unknown keys survive a load/save round trip.
  /// </summary>
  private Dictionary<string, string> mExtraData = new Dictionary<string, string>();

  // array of transactions, transaction is not data entry, but saved separately
  private ReactiveProperty<ItemTransaction[]> mItemTransactions = new ReactiveProperty<ItemTransaction[]>(new ItemTransaction[0]);
  /// <summary>
  /// A plain list is enough because AddEntry already rejects duplicate keys.
  /// </summary>
  private List<PlayerValue> mValues = new List<PlayerValue>();
  /// <summary>
  /// The array is replaced on each change, except when a stack merge mutates an element in place.
  /// </summary>
  public ItemTransaction[] allTransactions
  {
    get {
      return mItemTransactions.Value;
    }
  }

  public IObservable<ItemTransaction[]> allTransactionsChanged
  {
    get {
      // Skips the current array on subscription, so subscribers only see later changes.
      return mItemTransactions.SkipLatestValueOnSubscribe();
    }
  }

  private IDeviceManager mDeviceManager;
  private ILocalSaveProvider mLocalSaveProvider;
  /// <summary>
  /// Can change after construction when a reset forces a new device id.
  /// </summary>
  private string mDeviceId;

  /// <summary>
  /// Identity of the save data. It starts as the device id, and loading may replace it with an id
  /// stored in the data.
  /// </summary>
  private ReactiveProperty<string> mDataId;
  /// <summary>
  /// Ticks at which the current data id was adopted. LoadFromBinary compares this to the stored
  /// timestamp to pick the older or newer id.
  /// </summary>
  private long mDataTimestamp;
  /// <summary>
  /// Null until Reset or a loaded "rst" value fills it. Entries and transactions from these devices
  /// are discarded.
  /// </summary>
  private HashSet<string> mResetDevices;

  public string deviceId
  {
    get {
      return mDeviceId;
    }
  }
  public string dataId
  {
    get {
      return mDataId.Value;
    }
  }
  public IObservable<string> dataIdAsObservable
  {
    get {
      // Returns the reactive property itself, so a subscriber gets the current id at once, unlike
      // allTransactionsChanged.
      return mDataId;
    }
  }

  public long dataTimestamp
  {
    get {
      return mDataTimestamp;
    }
  }

  public IDeviceManager deviceManager
  {
    get {
      return mDeviceManager;
    }
  }

  /// <summary>
  /// LoadFromBinary rejects any buffer whose first two bytes differ from MAGIC and VERSION.
  /// </summary>
  public static readonly byte MAGIC = 66;
  public static readonly byte VERSION = 0;

  private static byte[] msZipBuffer = new byte[65536];

  public PlayerDataContainer(IDeviceManager deviceManager, ILocalSaveProvider localSaveProvider)
  {
    mDeviceManager = deviceManager;
    mDeviceId = deviceManager.GetDeviceId();
    mLocalSaveProvider = localSaveProvider;
    mDataId = new ReactiveProperty<string>(mDeviceId);
    mDataTimestamp = deviceManager.GetTicks();
  }

  private void AddEntry(IPlayerDataEntry entry)
  {
    // Commas separate keys and values in the save format, so a key containing one would corrupt
    // the pairing.
    if (entry.key.Contains(","))
    {
      throw new Exception("Illegal data entry key: " + entry.key);
    }

    // Each Add method calls this before touching its typed dictionary, so a rejected key leaves
    // all maps unchanged.
    if (mData.ContainsKey(entry.key))
    {
      throw new Exception("Data entry key already exists: " + entry.key);
    }

    mData.Add(entry.key, entry);
  }

  public bool IsItemUnlocked(string itemId)
  {
    if (string.IsNullOrEmpty(itemId)) { return false; }
    // Lowercased to match UnlockItem, which stores item ids in lowercase.
    itemId = itemId.ToLower();

    // Quantities are summed. For example, records of +1 and -1 for the same item total 0, so the
    // item counts as locked.
    int total = 0;
    var txs = mItemTransactions.Value;
    for (int i = 0; i < txs.Length; i++) {
      if (txs[i].itemId == itemId)
      {
        total += txs[i].quantity;
      }
    }
    return total > 0;
  }
  public bool IsItemUnlockedGenerous(string itemId)
  {
    if (string.IsNullOrEmpty(itemId)) { return false; }
    itemId = itemId.ToLower();

    var txs = mItemTransactions.Value;
    for (int i = 0; i < txs.Length; i++) {
      // Any single positive record is enough, so the +1/-1 example above counts as unlocked here.
      if (txs[i].itemId == itemId && txs[i].quantity > 0)
      {
        return true;
      }
    }
    return false;
  }
  public IObservable<bool> GetItemUnlocked(string itemId)
  {
    if (string.IsNullOrEmpty(itemId)) { return Observable.Return(false); }
    itemId = itemId.ToLower();

    // Recomputed for the current array on subscribe and on every change. DistinctUntilChanged
    // passes on only flips of the result.
    return mItemTransactions.Select(items => {
      return items.Where(tx => {
        return tx.itemId == itemId;
      }).Sum(tx => tx.quantity) > 0;
    }).DistinctUntilChanged();
  }
  public IObservable<bool> GetItemUnlockedGenerous(string itemId)
  {
    if (string.IsNullOrEmpty(itemId)) { return Observable.Return(false); }
    itemId = itemId.ToLower();

    return mItemTransactions.Select(tx => {
      for (int i = 0; i < tx.Length; i++)
      {
        if (tx[i].itemId == itemId && tx[i].quantity > 0)
        {
          return true;
        }
      }
      return false;
    }).DistinctUntilChanged();
  }

  public bool UnlockItem(string itemId, PlayerBalance balance, long amount = 0, string extraData = null)
  {
    // itemId must be non-null. Commas and semicolons would break the transaction format, and a
    // leading '$' is reserved for stackable items.
    if (itemId.Contains(",") || itemId.Contains(";") || itemId.Contains("$")) { return false; }
    if (extraData != null && extraData.Contains(",")) { return false; }

    string balanceId = string.Empty;
    // A balance id is recorded only for a nonzero amount, so a free unlock carries no currency.
    if (balance != null && amount != 0)
    {
      balanceId = balance.keyName;
    }

    // An item that is already unlocked returns true without charging or adding a record.
    if (IsItemUnlocked(itemId))
    {
      return true;
    }

    // Funds are checked only for a positive amount. A zero or negative amount skips the check.
    if (balance != null && amount > 0 && balance.TotalValue < amount)
    {
      return false;
    }

    ItemTransaction tx = new ItemTransaction
    {
      txId = ItemTransaction.NewTransactionId(),
      itemId = itemId.ToLower(),
      ticks = deviceManager.GetTicks(),
      quantity = 1,
      balanceId = balanceId,
      price = amount,
      extraData = extraData,
      deviceId = mDeviceId,
    };

    if (balance != null)
    {
      // The debit happens before the record is appended, and it runs whenever a balance is given,
      // even when amount is zero.
      balance.DebitAmount(amount, null);
    }

    // Assigning a new array gives the property a new reference, which makes it notify observers.
    mItemTransactions.Value = mItemTransactions.Value.Concat(new ItemTransaction[] { tx }).ToArray();

    return true;
  }
  public bool UnlockItem(string itemId, string instanceId, PlayerBalance balance, long amount = 0, string extraData = null)
  {
    if (!string.IsNullOrEmpty(instanceId))
    {
      // For example, "sword" and "3" give "sword:3", so each instance has its own unlock state.
      itemId = itemId + ":" + instanceId;
    }
    return UnlockItem(itemId, balance, amount, extraData);
  }

  public int PurchaseStackableItem(string itemId, int quantity, PlayerBalance currency, long price)
  {
    // Quantity may be negative, as UseStackableItem passes, but not zero.
    if (string.IsNullOrEmpty(itemId) || quantity == 0 || itemId[0] != '$') { return 0; }
    itemId = itemId.ToLower();

    string currencyUid = string.Empty;
    if (currency != null)
    {
      currencyUid = currency.keyName;
    }

    // The cost is price times quantity. For example, 3 items at price 10 need a total of 30, and
    // 30 is debited.
    if (currency != null && price > 0 && currency.TotalValue < price * quantity)
    {
      return 0;
    }

    if (currency != null)
    {
      currency.DebitAmount(quantity * price, null);
    }

    // Only this device's newest record can be extended. Older records and those from other devices
    // are never merged into.
    var tx = mItemTransactions.Value.Where(t => t.deviceId == mDeviceId).OrderByDescending(t => t.ticks).FirstOrDefault();
    if (tx != null && tx.itemId == itemId && tx.deviceId == mDeviceId)
    {
      // Merges on the same currency and price, or when no currency is given. For example, buying
      // $potion twice at 10 gold leaves one record with quantity 2.
      if ((tx.balanceId == currencyUid && tx.price == price) || string.IsNullOrEmpty(currencyUid))
      {
        // earned or same currency and same price
        tx.ticks = deviceManager.GetTicks();
        tx.quantity += quantity;
        // The array reference is unchanged after the in-place edit, so a forced notify is needed
        // for observers to recompute.
        mItemTransactions.SetValueAndForceNotify(mItemTransactions.Value); // inform all listeners
        return quantity;
      }
    }

    // create transaction entry
    ItemTransaction newTx = new ItemTransaction
    {
      txId = ItemTransaction.NewTransactionId(),
      itemId = itemId,
      ticks = deviceManager.GetTicks(),
      quantity = quantity,
      balanceId = currencyUid,
      price = price,
      extraData = null,
      deviceId = mDeviceId
    };

    mItemTransactions.Value = mItemTransactions.Value.Concat(new ItemTransaction[] { newTx }).ToArray();

    return quantity;
  }

  public int UseStackableItem(string itemId, int quantity)
  {
    if (string.IsNullOrEmpty(itemId) || quantity == 0 || itemId[0] != '$') { return 0; }

    // GetStackableItemCount lowercases itemId itself.
    int count = GetStackableItemCount(itemId);
    if (quantity > count)
    {
      return 0;
    }
    else
    {
      // Use is recorded as a negative purchase with no currency, so it merges into the newest
      // record if that record is this item from this device. For example, a count of 3 with
      // quantity 2 used leaves a count of 1.
      PurchaseStackableItem(itemId, -quantity, null, 0);
      return quantity;
    }
  }

  public int GetStackableItemCount(string itemId)
  {
    if (string.IsNullOrEmpty(itemId) || itemId[0] != '$') { return 0; }
    itemId = itemId.ToLower();

    int total = 0;
    var txs = mItemTransactions.Value;
    for (int i = 0; i < txs.Length; i++ ){
      if (txs[i].itemId == itemId)
      {
        total += txs[i].quantity;
      }
    }
    // Clamped so that a negative sum reports 0.
    return Math.Max(total, 0);
  }

  public void AddBalance(PlayerBalance balance)
  {
    AddEntry(balance);
    // Balances stored under a keyName with uppercase letters are not found by the lowercasing
    // lookups.
    mBalances.Add(balance.keyName, balance);
  }

  public void AddStatistic(PlayerStatistic stat)
  {
    AddEntry(stat);
    mStatistics.Add(stat.keyName, stat);
  }

  public void AddValue(PlayerValue value)
  {
    AddEntry(value);
    mValues.Add(value);
  }

  public void AddUnion(PlayerUnion union)
  {
    AddEntry(union);
    mUnions.Add(union.keyName, union);
  }

  public void AddStackableItem(PlayerStackableItem item)
  {
    // Throws on a duplicate itemId.
    mStackableItems.Add(item.itemId, item);

    // create startup balance transaction
    if (mItemTransactions.Value.Where(tx => tx.txId == item.itemId && tx.itemId == item.itemId).FirstOrDefault() == null)
    {
      // An existing start record is recognized only by its txId and itemId both equalling the item
      // id. When one is found, for example after loading, no second one is appended.
      mItemTransactions.Value = mItemTransactions.Value.Concat(new ItemTransaction[] { item.CreateStartBalanceTransaction(mDeviceId) }).ToArray();
    }
  }

  public PlayerBalance FindBalanceObject(string key)
  {
    if (string.IsNullOrEmpty(key)) { return null; }

    key = key.ToLower();

    PlayerBalance ret;
    if (!mBalances.TryGetValue(key, out ret))
    {
      return null;
    }
    return ret;
  }

  public IObservable<long> GetBalance(string key)
  {
    if (string.IsNullOrEmpty(key))
    {
      // The empty observable completes without emitting any value.
      return Observable.Empty<long>();
    }
    key = key.ToLower();

    PlayerBalance balObj;
    if (!mBalances.TryGetValue(key, out balObj))
    {
      Debug.LogError("[PlayerDataContainer] Unknown balance key: " + key);
      return Observable.Empty<long>();
    }

    return balObj.Total;
  }

  public bool LoadFromBinary(byte[] buffer)
  {
    try
    {
      if (buffer == null) { return false; }
      // 2 header bytes plus 16 hash bytes, so at least one payload byte must follow.
      if (buffer.Length <= 2 + 16) { return false; }
      if (buffer[0] != MAGIC || buffer[1] != VERSION) { return false; }

      // hash check
      MD5Managed md5 = new MD5Managed();
      // The MD5 of bytes 18 onward must equal bytes 2–17. A mismatch rejects the buffer before any
      // state changes.
      byte[] hash = md5.ComputeHash(buffer, 18, buffer.Length - 18);
      for (int i = 0; i < 16; i++)
      {
        if (hash[i] != buffer[i + 2]) { return false; }
      }
        
      byte[] decompressed = CLZF2.Decompress(buffer, 18, buffer.Length - 18);
      if (decompressed == null) { return false; }

      // SaveToBinary writes "id" and "ts" before "rst", so these are set by the time "rst" is
      // read.
      string resumedId = null;
      long resumedTimestamp = 0;

      string str = Encoding.UTF8.GetString(decompressed);
      // Even indexes are keys and odd indexes are values. A trailing unpaired item is ignored.
      var items = str.Split(new char[] { ',' });
      for (int i = 0; i + 1 < items.Length; i += 2)
      {
        // A failing pair is logged and skipped while the remaining pairs still load.
        try
        {
          string key = items[i];
          string val = items[i + 1];

          IPlayerDataEntry entry;
          if (mData.TryGetValue(key, out entry))
          {
            // The reset is applied right after the update, so data from reset devices does not
            // come back.
            string text = Encoding.UTF8.GetString(Convert.FromBase64String(val));
            entry.UpdateFromDataString(text);
            if (mResetDevices != null)
            {
              entry.ApplyReset(mResetDevices);
            }
          }
          else if (key == "rst")
          {
            string val2 = Encoding.UTF8.GetString(Convert.FromBase64String(val));
            // Stored device ids are added to the current set rather than replacing it.
            string[] devices = val2.Split(new char[] { ',' });
            for (int j = 0; j < devices.Length; j++)
            {
              if (mResetDevices == null)
              {
                mResetDevices = new HashSet<string>();
              }
              mResetDevices.Add(devices[j]);
            }

            // If the stored data is newer, its id is adopted, the previous id is marked reset, and
            // resets apply immediately.
            if (!string.IsNullOrEmpty(resumedId) && resumedTimestamp > mDataTimestamp)
            {
              if (mDataId.Value != resumedId)
              {
                mResetDevices.Add(mDataId.Value);
              }
              mDataId.Value = resumedId;
              mDataTimestamp = resumedTimestamp;
            }

            ApplyResetDevices();
          }
          else if (key == "id")
          {
            // Stored raw, not base64-encoded.
            resumedId = val;
          }
          else if (key == "ts")
          {
            long ts;
            // A failed parse leaves the timestamp at 0.
            long.TryParse(val, out ts);
            resumedTimestamp = ts;
            // When resets already exist, a stored id older than the current data is itself marked
            // reset.
            if (mResetDevices != null && mResetDevices.Count > 0)
            {
              if (!string.IsNullOrEmpty(resumedId))
              {
                if (resumedTimestamp < mDataTimestamp)
                {
                  mResetDevices.Add(resumedId);
                }
              }
            }
          }
          else if (key == "txi")
          {
            string val2 = Encoding.UTF8.GetString(Convert.FromBase64String(val));
            // Loaded transactions are appended to the current ones, and the merged list goes to
            // SetTransactions.
            var txList = new List<ItemTransaction>(mItemTransactions.Value);
            var txitems = val2.Split(new char[] { ',' });
            for (int j = 0; j < txitems.Length; j++)
            {
              var tx = ItemTransaction.FromDataString(txitems[j]);
              if (tx != null)
              {
                txList.Add(tx);
              }
            }
            SetTransactions(txList);
          }
          else // extra data
          {
            // The value is kept raw, exactly as read.
            mExtraData[key] = val;
          }
        }
        catch(Exception ex)
        {
          Debug.LogException(ex);
        }
      }

      // A second pass covers entries and transactions loaded before the reset set was complete.
      ApplyResetDevices();

      // default data id = device id
      if (!string.IsNullOrEmpty(resumedId) && resumedTimestamp < mDataTimestamp)
      {
        // The older stored id wins unless it is reset. For example, current ts 900 and stored ts
        // 500 adopt the stored id with ts 500.
        if (mResetDevices == null || !mResetDevices.Contains(resumedId))
        {
          mDataId.Value = resumedId;
          mDataTimestamp = resumedTimestamp;
        }
      }
    }
    catch (Exception ex)
    {
      Debug.LogException(ex);
      // State changed before the failure stays changed.
      return false;
    }

    return true;
  }

  public bool LoadFromLocalStorage()
  {
    var base64 = mLocalSaveProvider.ReadData();
    if (string.IsNullOrEmpty(base64))
    {
      return false;
    }

    try
    {
      var buffer = Convert.FromBase64String(base64);
      return LoadFromBinary(buffer);
    }
    catch(Exception ex)
    {
      Debug.LogException(ex);
    }
    // Returns false for empty storage, a base64 error or a rejected buffer.
    return false;
  }


  public bool LoadFromBase64(string data)
  {
    if (string.IsNullOrEmpty(data)) { return false; }

    try {
      var buffer = Convert.FromBase64String(data);
      return LoadFromBinary(buffer);
    } catch (Exception ex) {
      Debug.LogException(ex);
    }
    return false;
  }

  public byte[] SaveToBinary()
  {
    byte[] compressed = null;

    try
    {
      // The order is id, ts, rst, entries, txi, extras. LoadFromBinary relies on id and ts coming
      // before rst.
      List<string> items = new List<string>();
      items.Add("id");
      items.Add(mDataId.Value);

      items.Add("ts");
      items.Add(mDataTimestamp.ToString());

      // reset devices
      if (mResetDevices != null && mResetDevices.Count > 0)
      {
        items.Add("rst");
        // Base64 hides the inner commas from the outer comma-separated list.
        items.Add(Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join(",", mResetDevices.ToArray()))));
      }

      foreach (var kv in mData)
      {
        string dataString = kv.Value.ToDataString();
        // Entries with an empty data string are omitted, so a load leaves their current values
        // untouched.
        if (!string.IsNullOrEmpty(dataString)) {
          items.Add(kv.Key);
          items.Add(Convert.ToBase64String(Encoding.UTF8.GetBytes(dataString)));
        }
      }

      {
        // Written even when there are no transactions, as the encoding of an empty string.
        items.Add("txi");
        var txs = string.Join(",", mItemTransactions.Value.Select((PlayerDataContainer.ItemTransaction tx) => tx.ToDataString()).ToArray());
        items.Add(Convert.ToBase64String(Encoding.UTF8.GetBytes(txs)));
      }

      foreach (var kv in mExtraData)
      {
        items.Add(kv.Key);
        // Written raw, the same way it was read.
        items.Add(kv.Value);
      }

      var json = string.Join(",", items.ToArray());
      if (!string.IsNullOrEmpty(json))
      {
        byte[] buffer = Encoding.UTF8.GetBytes(json);
        byte[] buffer2 = CLZF2.Compress(buffer);
        if (buffer2 != null)
        {
          compressed = buffer2;
        }
        else
        {
          // If compression returns null, the raw bytes are stored behind the same header.
          compressed = buffer;
        }

        // Layout is [MAGIC][VERSION][16-byte MD5][payload].
        var buffer3 = new byte[compressed.Length + 2 + 16];
        buffer3[0] = MAGIC;
        buffer3[1] = VERSION;

        MD5Managed md5 = new MD5Managed();
        var hash = md5.ComputeHash(compressed);
        Buffer.BlockCopy(hash, 0, buffer3, 2, 16);
        Buffer.BlockCopy(compressed, 0, buffer3, 2 + 16, compressed.Length);
        compressed = buffer3;
      }
    }
    catch (Exception ex)
    {
      Debug.LogException(ex);
    }

    // Null if anything threw.
    return compressed;
  }

  public CloudSave SaveToLocalStorage()
  {
    var ret = new CloudSave();
    try
    {
      var buf = SaveToBinary();
      string base64 = string.Empty;
      // A null or empty buffer writes an empty string and returns a CloudSave with no data set.
      if (buf != null && buf.Length > 0)
      {
        base64 = Convert.ToBase64String(buf);
        ret.SetData(buf, base64);
      }

      mLocalSaveProvider.WriteData(base64);
    }
    catch (Exception ex)
    {
      Debug.LogException(ex);
    }
    return ret;
  }

  public CloudSave SyncWithLocalStorage()
  {
    // The load result is ignored; whatever merged is written straight back.
    LoadFromLocalStorage();
    return SaveToLocalStorage();
  }

  private void ApplyResetDevices()
  {
    if (mResetDevices == null || mResetDevices.Count == 0) { return; }

    // remove entry from deleted device
    foreach (var kv in mData)
    {
      kv.Value.ApplyReset(mResetDevices);
    }

    // remove tx from deleted device
    bool applyResetTx = false;
    // Scanning first means the array is only replaced, and observers notified, when some record
    // actually matches.
    foreach (var tx in mItemTransactions.Value)
    {
      if (!string.IsNullOrEmpty(tx.deviceId))
      {
        if (mResetDevices.Contains(tx.deviceId))
        {
          applyResetTx = true;
          break;
        }
      }
    }

    if (applyResetTx)
    {
      mItemTransactions.Value = mItemTransactions.Value.Where(tx =>
      {
        return !mResetDevices.Contains(tx.deviceId);
      }).ToArray();
    }

    if (mResetDevices.Contains(mDeviceId))
    {
      // A reset of its own device gets a fresh id, so new records are not removed along with the
      // old device's.
      mDeviceId = deviceManager.ForceDeviceChange();
    }
    if (mResetDevices.Contains(mDataId.Value))
    {
      // A reset of the data id restarts the data under the device id with a new timestamp.
      mDataId.Value = mDeviceId;
      mDataTimestamp = deviceManager.GetTicks();
    }
  }

  public void Reset()
  {
    if (mResetDevices == null)
    {
      mResetDevices = new HashSet<string>();
    }

    foreach (var kv in mData)
    {
      // Every entry receives the same reset set before the transaction devices are added to it.
      kv.Value.ForceReset(mResetDevices);
    }

    foreach (var tx in mItemTransactions.Value)
    {
      if (!string.IsNullOrEmpty(tx.deviceId))
      {
        // Marking each device that owns a record makes later loads drop that device's records
        // found in other saves.
        mResetDevices.Add(tx.deviceId);
      }
    }
    mItemTransactions.Value = new ItemTransaction[] { };

    // The new device and data ids keep future data from matching the reset set.
    mDeviceId = deviceManager.ForceDeviceChange();
    mDataId.Value = mDeviceId;
    mDataTimestamp = deviceManager.GetTicks();
  }
}
