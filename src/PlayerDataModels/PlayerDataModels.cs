/*
 * Serializable plain data classes that nest into a tree. TitleData holds a Store, and the Store
 * holds a list of items and a list of listings. Each item carries a list of bundle entries that
 * pair a currency string with an integer amount.
 */
using System.Collections.Generic;

namespace PlayerDataModels
{
    [System.Serializable]
    public class TitleData
    {
        public Store Store;
    }

    [System.Serializable]
    public class Store
    {
        public List<StoreItem> Items;
        public List<StoreListing> Listings;
    }

    [System.Serializable]
    public class StoreItem
    {
        public string Id;
        public string Class;
        public string Type;
        public List<BundleItem> Bundle;
    }

    [System.Serializable]
    public class StoreListing
    {
        public string ItemId;
        public string DisplayName;
        public string ImageUrl;
        public string PromoId;
    }

    [System.Serializable]
    public class BundleItem
    {
        public string Currency;
        public int Amount;
    }
}
