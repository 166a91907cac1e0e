using System.Linq;

namespace Host
{
    /// <summary>
    /// The TitleData asset: the store catalogue the game server would send (items with the coin bundles they grant,
    /// and the listings that show them). StorePanelItem reads it (TitleData.FindItem), but nothing in the program
    /// opens the shop screen that would hold those items; MainMenu's store shows the listings (host/MainMenuParts.cs).
    /// </summary>
    public static class StoreParts
    {
        /// <summary>Catalogue items: id, class, type and the bundle (currency, amount) it grants; none is an item that grants no currency.</summary>
        static readonly (string id, string itemClass, string type, (string currency, int amount)[] bundle)[] kItems =
        {
            ("coins.small", "Coins", "Consumable", new[] { ("coins", 5000) }),
            ("coins.large", "Coins", "Consumable", new[] { ("coins", 25000) }),
            ("pack.starter", "Bundle", "Consumable", new[] { ("coins", 2000), ("dynamite", 3) }),
            ("noads", "Unlock", "Durable", null),
        };

        /// <summary>Store listings: item id, display name, image URL, promo id.</summary>
        internal static readonly (string itemId, string name, string imageUrl, string promoId)[] kListings =
        {
            ("coins.small", "Pile of coins", "", ""),
            ("coins.large", "Chest of coins", "", "best"),
            ("pack.starter", "Starter pack", "", ""),
            ("noads", "No ads", "", ""),
        };

        public static TitleData NewTitleData()
        {
            var store = new PlayerDataModels.Store
            {
                Items = kItems.Select(i => new PlayerDataModels.StoreItem
                {
                    Id = i.id,
                    Class = i.itemClass,
                    Type = i.type,
                    Bundle = i.bundle == null ? null : i.bundle.Select(b => new PlayerDataModels.BundleItem { Currency = b.currency, Amount = b.amount }).ToList(),
                }).ToList(),
                Listings = kListings.Select(l => new PlayerDataModels.StoreListing { ItemId = l.itemId, DisplayName = l.name, ImageUrl = l.imageUrl, PromoId = l.promoId }).ToList(),
            };
            return Make.Asset<TitleData>("TitleData").Set("m_TitleData", new PlayerDataModels.TitleData { Store = store });
        }
    }
}
