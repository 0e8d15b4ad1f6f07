/*
 * Component on each shop slot: Init stores the product, applies the category material and wires
 * the click to Shop.Buy, passing itself as the pressed button.
 */
using UnityEngine;

public class ShopItemButton : MonoBehaviour {

    private ShopContent.ShopProduct m_shopProduct;

    private void Awake()
    {
    }
    public void Init(ShopContent.ShopProduct shopProduct, Material material)
    {
        transform.localScale = Vector3.one;
        m_shopProduct = shopProduct;
        GetComponent<UnityEngine.UI.Image>().material = material;
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnButtonBuy);
    }

    public void OnButtonBuy()
    {
        Shop.Instance.Buy(m_shopProduct, this.gameObject);
    }
}
