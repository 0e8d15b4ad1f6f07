using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace Telvano.IAP
{
    // A real-money item of the shop: its id, its ids in each store, the store's price data and the currencies it gives (from the PlayFab catalog).
    [Serializable]
    public class IAPCoreItem
    {
        public string ItemId;
        public string ItemClass;
        public IAPStoreIds StoreIds;

        [NonSerialized]
        public ProductMetadata StoreMetadata;

        IAPCoreItem()
        {
        }

        public IAPCoreItem(string itemId, string itemClass)
        {
            ItemId = itemId;
            ItemClass = itemClass;
        }

        public Dictionary<string, uint> BundledCurrencies
        {
            get
            {
                var catalogItem = InventoryAndCatalogMNG.Instance.GetCatalogItem(ItemId);
                return catalogItem != null ? catalogItem.BundledVirtualCurrencies : null;
            }
        }
    }
}
