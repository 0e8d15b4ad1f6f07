/*
 * A ScriptableObject asset listing the products ShopGUI shows in its three categories; Shop
 * decides how to buy each one from its Type and Currency.
 */
using UnityEngine;

[CreateAssetMenu]
public class ShopContent : ScriptableObject {

    [System.Serializable]
    public class ShopProduct
    {
        public enum CurrencyType
        {
            REAL_MONEY,
            COINS,
            VIDEO
        };

        public enum ProductType
        {
            COIN,
            LIKE,
            ENERGY
        };

        public string Id;

        /// <summary>
        /// Shop dispatches on this field, not on which array holds the product.
        /// </summary>
        public ProductType Type;
        public GameObject Prefab;
        public string LocalizationKey;
        public CurrencyType Currency;
    }

    public ShopProduct[] CoinsProducts;
    public ShopProduct[] LikesProducts;
    public ShopProduct[] EnergyProducts;

}
