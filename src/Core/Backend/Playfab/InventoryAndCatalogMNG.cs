using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

// The player's PlayFab inventory and the title catalog, fetched together and asked by item id.
public class InventoryAndCatalogMNG : Singleton<InventoryAndCatalogMNG>
{
    const string POPULARITY_CONSUMIBLE_CLASS = "PopularityConsumible";

    public class SSHCatalogItem
    {
        [Serializable]
        public class SSHCatalogCustomData
        {
            public float Bonus;
            public int MinRange;
        }

        public string ItemId;
        public string ItemClass;
        public SSHCatalogCustomData CustomData;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public Dictionary<string, uint> BundledVirtualCurrencies;

        public uint CoinCost { get { return Price("CO"); } }
        public uint PopularityCost { get { return Price("PO"); } }

        public SSHCatalogItem(CatalogItem item)
        {
            ItemId = item.ItemId;
            ItemClass = item.ItemClass;
            CustomData = string.IsNullOrEmpty(item.CustomData) ? null : JsonUtility.FromJson<SSHCatalogCustomData>(item.CustomData);
            VirtualCurrencyPrices = item.VirtualCurrencyPrices ?? new Dictionary<string, uint>();
            BundledVirtualCurrencies = item.Bundle != null && item.Bundle.BundledVirtualCurrencies != null ? item.Bundle.BundledVirtualCurrencies : new Dictionary<string, uint>();
        }

        uint Price(string currency)
        {
            uint price;
            return VirtualCurrencyPrices.TryGetValue(currency, out price) ? price : 0;
        }
    }

    public event Action OnInventoryObtained;

    List<SSHCatalogItem> m_catalog = new List<SSHCatalogItem>();
    List<ItemInstance> m_inventory = new List<ItemInstance>();

    public List<SSHCatalogItem> PopularityConsumibleCatalog
    {
        get { return m_catalog.Where(item => item.ItemClass == POPULARITY_CONSUMIBLE_CLASS).ToList(); }
    }

    // Fetches the catalog (first time only) and the inventory, then calls onFetched.
    public void FetchInventory(Action onFetched)
    {
        if (m_catalog.Count == 0)
        {
            PlayfabManager.Instance.GetCatalog(catalog =>
            {
                m_catalog = catalog.Select(item => new SSHCatalogItem(item)).ToList();
                FetchUserInventory(onFetched);
            }, () => { });
            return;
        }
        FetchUserInventory(onFetched);
    }

    void FetchUserInventory(Action onFetched)
    {
        PlayfabManager.Instance.GetUserInventory(inventory =>
        {
            m_inventory = inventory;
            if (OnInventoryObtained != null)
                OnInventoryObtained();
            if (onFetched != null)
                onFetched();
        }, () => { });
    }

    public SSHCatalogItem GetCatalogItem(string itemId)
    {
        return m_catalog.FirstOrDefault(item => item.ItemId == itemId);
    }

    public ItemInstance GetItem(string itemId)
    {
        return m_inventory.FirstOrDefault(item => item.ItemId == itemId);
    }

    public bool OwnItem(string itemId)
    {
        return GetItem(itemId) != null;
    }

    // Counts an item bought on the server as owned before the next fetch.
    public void AddItemToInventory(string itemId)
    {
        if (!OwnItem(itemId))
            m_inventory.Add(new ItemInstance { ItemId = itemId });
    }
}
