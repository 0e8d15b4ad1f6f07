/*
 * Builds the shop screen and animates purchase results. On Start, and on every OnLocalize event,
 * it rebuilds the coin, like and energy categories from ShopContentAsset. It fills each slot's
 * labels from IAPManager or catalog prices, and gives each slot a ShopItemButton that routes
 * clicks to Shop. Shop then calls back into the OnBuy methods. These rewind the HUD labels to
 * their pre-purchase values, animate them toward the new totals and set CloseEnabled back to true.
 * The video callbacks also record the daily video count and date in PlayerPrefs, which Shop reads
 * to enforce its limits.
 */
using Debugger = Telvano.Debugging.Debugger;
using System;
using Telvano.IAP;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using static ShopContent;

public class ShopGUI : MonoBehaviour {

    /// <summary>
    /// The slot prefab must contain NameBase/LabelValue, Price/LabelPrice, Price/IconCurrency,
    /// VideoPack, VideoPack/LabelPrice and IconPackContainer, plus a ShopItemButton component.
    /// </summary>
    public GameObject ShopSlotPrefab;
    public ShopContent ShopContentAsset;

    /// <summary>
    /// One material per category, applied to every slot image in that category through
    /// ShopItemButton.Init.
    /// </summary>
    [Header("Materials")]
    [SerializeField] private Material coinMaterial;
    [SerializeField] private Material likesMaterial;
    [SerializeField] private Material energyMaterial;

    /// <summary>
    /// Invoked by OnCloseButton before the shop's parent object is destroyed.
    /// </summary>
    public Action OnClose;

    /// <summary>
    /// Set to true at Start, by every OnBuy callback and by Shop on refusals and IAP failures.
    /// </summary>
    public bool CloseEnabled { get; set; }

    private UnityEngine.UI.Extensions.VerticalScrollSnap m_scrollSnap;

    /// <summary>
    /// Records how far OnCloseButton got, so a logged NullReferenceException shows the failing
    /// step; it is -1 until a close is attempted.
    /// </summary>
    private int debugNullFlag = -1;

    void Start()
    {
        // Registers for OnLocalize events so text is rebuilt in the new language; the direct call
        // that follows does the first build.
        SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnLocalize, this);
        OnLocalize();
        CloseEnabled = true;
    }

    private void OnLocalize()
    {
        m_scrollSnap = transform.Find("ShopPages/ShopTabs").GetComponent<UnityEngine.UI.Extensions.VerticalScrollSnap>();
        FillContent(ShopContentAsset.CoinsProducts, transform.Find("ShopPages/ShopTabs/ShopScrollContent/CoinsCategory/CategoryContent"), coinMaterial);
        FillContent(ShopContentAsset.LikesProducts, transform.Find("ShopPages/ShopTabs/ShopScrollContent/PopularityCurrencyCategory/CategoryContent"), likesMaterial);
        FillContent(ShopContentAsset.EnergyProducts, transform.Find("ShopPages/ShopTabs/ShopScrollContent/EnergyCategory/CategoryContent"), energyMaterial);

        // Every rebuild returns to the coin tab.
        GoToTab(ShopContent.ShopProduct.ProductType.COIN);

        m_scrollSnap.Repaint();
    }

    /// <summary>
    /// With delay set, the switch happens after three end-of-frame yields in DelayedGoToTab instead
    /// of at once.
    /// </summary>
    public void GoToTab(ShopContent.ShopProduct.ProductType tab, bool delay)
    {
        if (delay)
            StartCoroutine(DelayedGoToTab(tab));
        else
            GoToTab(tab);
    }

    System.Collections.IEnumerator DelayedGoToTab(ShopContent.ShopProduct.ProductType tab)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        GoToTab(tab);
    }

    public void GoToTab(ShopContent.ShopProduct.ProductType tab)
    {
        switch (tab)
        {
            case ShopContent.ShopProduct.ProductType.COIN:
                // Screen indices run opposite to the enum order: COIN is screen 2, LIKE is 1 and
                // ENERGY is 0.
                m_scrollSnap.GoToScreen(2);
                break;

            case ShopContent.ShopProduct.ProductType.LIKE:
                m_scrollSnap.GoToScreen(1);
                break;

            case ShopContent.ShopProduct.ProductType.ENERGY:
                m_scrollSnap.GoToScreen(0);
                break;
        }
    }

    void FillContent(ShopProduct[] products, Transform content, Material material)
    {
        // Children are copied to an array first so the loop does not enumerate the Transform while
        // destroying. Unity's Destroy takes effect at the end of the frame, so old and new slots
        // coexist until then.
        Transform[] toDestroy = content.Cast<Transform>().ToArray();
		foreach(Transform child in toDestroy) {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < products.Length; ++i)
        {
            GameObject shopSlot = Instantiate(ShopSlotPrefab, content);

            GameObject itemPrefab = Instantiate(products[i].Prefab, shopSlot.transform.Find("IconPackContainer"));

            if (products[i].Currency == ShopProduct.CurrencyType.REAL_MONEY)
            {
                var item = IAPManager.Instance.GetItem(products[i].Id);
                // When the store item bundles a "CO" count, it is shown above the name. Otherwise
                // the $Amount placeholder is stripped from the localized text.
                if (item.BundledCurrencies != null && item.BundledCurrencies.ContainsKey("CO"))
                {
                    uint reward = item.BundledCurrencies["CO"];
                    string title = reward + "\n" + Localization.Get(products[i].LocalizationKey);
                    shopSlot.transform.Find("NameBase/LabelValue").GetComponent<Text>().text = title;
                }
                else
                {
                    string title = Localization.Get(products[i].LocalizationKey).Replace("$Amount", string.Empty);
                    shopSlot.transform.Find("NameBase/LabelValue").GetComponent<Text>().text = title;
                }

                // Real-money slots show the store's localized price string.
                shopSlot.transform.Find("Price/LabelPrice").GetComponent<Text>().text = IAPManager.Instance.GetLocalizedPrice(products[i].Id);
            }
            else if (products[i].Currency == ShopProduct.CurrencyType.COINS)
            {
                var catalogItem = InventoryAndCatalogMNG.Instance.GetCatalogItem(products[i].Id);

                // Coin-priced slots show the catalog "CO" price with the coin icon; like products
                // also show their "PO" amount above the name.
                uint productPrice = catalogItem.VirtualCurrencyPrices["CO"];

                string titleText;
                if (products[i].Type == ShopContent.ShopProduct.ProductType.LIKE)
                {
                    uint productAmount = catalogItem.BundledVirtualCurrencies["PO"]; // Cuantos me dan
                    titleText = productAmount + "\n" + Localization.Get(products[i].LocalizationKey);
                }
                else
                {
                    titleText = Localization.Get(products[i].LocalizationKey);
                }

                shopSlot.transform.Find("NameBase/LabelValue")
                        .GetComponent<Text>().text = titleText;

                shopSlot.transform.Find("Price/LabelPrice")
                        .GetComponent<Text>().text = productPrice.ToString();

                shopSlot.transform.Find("Price/IconCurrency").gameObject.SetActive(true);
            }
            else if (products[i].Currency == ShopProduct.CurrencyType.VIDEO)
            {
                string titleText;
                if (products[i].Type == ShopProduct.ProductType.ENERGY)
                {
                    // Video slots hide the price, show the VideoPack label as free and display the
                    // reward with a "+" for energy.
                    titleText = "+" + SSHeroValues.ENERGY_VIDEO_REWARD + "\n" + Localization.Get(products[i].LocalizationKey);
                }
                else
                {
                    titleText = SSHeroValues.COINS_MAP_VIDEO_REWARD + "\n" + Localization.Get(products[i].LocalizationKey);
                }

                shopSlot.transform.Find("NameBase/LabelValue")
                        .GetComponent<Text>().text = titleText;

                // Getting refill for free (Watch a video)
                shopSlot.transform.Find("Price").gameObject.SetActive(false);
                shopSlot.transform.Find("VideoPack").gameObject.SetActive(true);
                shopSlot.transform.Find("VideoPack/LabelPrice").GetComponent<Text>().text = Localization.Get("K_Free");
            }


            // Slots are recreated on every rebuild, so each slot gets exactly one click listener.
            shopSlot.GetComponent<ShopItemButton>().Init(products[i], material);
        }
    }


    /// <summary>
    /// AddCoins has already run, so the label starts at Coins minus amount. Each completion
    /// callback of the effect adds amount / flyingCoins. For example, a 1250 pack flies 10 coins,
    /// and each arrival adds 125.
    /// </summary>
    public void OnBuyCoinsCallback(int amount, GameObject shopButton, bool fromAd)
    {
        Text coinText = SSHMenu.Instance.GetCurrentCoinLabel();
        int coinAmount = SSHProgressData.Instance.Coins - amount;
        coinText.text = coinAmount + "";

        SSHSound.ButtonBuy();

        // Amounts not listed keep 5 icons; e.g. 100 coins adds 20 per arrival.
        int flyingCoins = 5;

        if (amount == 500)
        {
            flyingCoins = 10;
        }
        else if (amount == 1250)
        {
            flyingCoins = 10;
        }
        else if (amount == 5000)
        {
            flyingCoins = 20;
        }
        else if (amount == 10000)
        {
            flyingCoins = 25;
        }
        else if (amount == 25000)
        {
            flyingCoins = 25;
        }
        SSHEffects.Coins(shopButton.transform.position, SSHMenu.Instance.GetCoinIconPosition(), flyingCoins, 1f, delegate ()
        {
            // Unity's == null also catches a label destroyed while the icons are flying.
            if (coinText != null)
            {
                coinAmount += (int)(amount / flyingCoins);
                coinText.text = coinAmount + "";
            }
            SSHMenu.Instance.HUD.PlayCoinsTween();
            SSHSound.CoinHud(0.75f);
        });

        CloseEnabled = true;
        // Only video rewards advance the daily coin-video count.
        if (fromAd)
            OnCoinVideoWatched();
    }

    public void OnBuyLikesCallback(int itemAmount, int itemPrice, GameObject shopButton)
    {
        // Todo esto esta casi "pegado" de arriba
        Text likeText = SSHMenu.Instance.GetCurrentPopularityCurrencyLabel();
        // Likes and coins were both already changed by Shop, so the like label is rewound by
        // itemAmount and the coin label is raised by itemPrice. Each is then animated to the real
        // total.
        int currentLikesCounter = SSHProgressData.Instance.PopularityCurrency - itemAmount;
        likeText.text = currentLikesCounter + "";

        SSHSound.ButtonBuy();
        int flyingLikes = 5;

        if (itemAmount == 2500)
        {
            flyingLikes = 10;
        }
        else if (itemAmount == 5000)
        {
            flyingLikes = 10;
        }
        else if (itemAmount == 10000)
        {
            flyingLikes = 20;
        }
        else if (itemAmount == 15000)
        {
            flyingLikes = 25;
        }
        else if (itemAmount == 25000)
        {
            flyingLikes = 25;
        }
        SSHEffects.Likes(shopButton.transform.position, SSHMenu.Instance.GetPopularityCurrencyIconPosition(), flyingLikes, 1f, delegate ()
        {
            if (likeText != null)
            {
                currentLikesCounter += (int)(itemAmount / flyingLikes);
                likeText.text = currentLikesCounter + "";
                SSHMenu.Instance.HUD.PlayLikesTween();
            }
            
            SSHSound.LikesHud(0.75f);
        });

        CloseEnabled = true;

        Text coinText = SSHMenu.Instance.GetCurrentCoinLabel();
        // Showing Coins + itemPrice and lerping down makes the spent coins visibly drain. When
        // itemPrice is 0 the label simply stays at Coins.
        coinText.text = (SSHProgressData.Instance.Coins + itemPrice).ToString();
        SSHEffects.TextNumberLerp(coinText, SSHProgressData.Instance.Coins + itemPrice, SSHProgressData.Instance.Coins);
    }

    public void OnBuyEnergyCallback(int amount, int itemPrice, GameObject shopButton, bool fromAd)
    {
        SSHSound.ButtonBuy();

        // Here amount is only the number of flying icons; the energy itself was already granted by
        // Shop.
        int flyingEnergy = amount;

        if (fromAd)
        {
            SSHEffects.EnergyVideo(shopButton.transform.position, SSHMenu.Instance.GetEnergyIconPosition(), flyingEnergy, 1f, delegate ()
            {
                SSHMenu.Instance.HUD.PlayEnergyTween();
                SSHSound.EnergyUp();
            });
            // Video refills advance the daily energy-video count.
            OnEnergyVideoWatched();
        }
        else
        {
            SSHEffects.Energy(shopButton.transform.position, SSHMenu.Instance.GetEnergyIconPosition(), flyingEnergy, 1f, delegate ()
            {
                SSHMenu.Instance.HUD.PlayEnergyTween();
                SSHSound.EnergyUp();
            });
        }

        CloseEnabled = true;

        Text coinText = SSHMenu.Instance.GetCurrentCoinLabel();
        coinText.text = (SSHProgressData.Instance.Coins + itemPrice).ToString();
        SSHEffects.TextNumberLerp(coinText, SSHProgressData.Instance.Coins + itemPrice, SSHProgressData.Instance.Coins);
    }

    /// <summary>
    /// Raises the count and stores today's date. Shop.AreThereAvailableVideos reads both, zeroing
    /// the count once the stored date is before today.
    /// </summary>
    void OnCoinVideoWatched()
    {
        PlayerPrefs.SetInt("CoinVideosToday", PlayerPrefs.GetInt("CoinVideosToday", 0) + 1);
        PlayerPrefs.SetString("LastCoinVideoDate", System.DateTime.Now.ToString());
    }

    void OnEnergyVideoWatched()
    {
        PlayerPrefs.SetInt("EnergyVideosToday", PlayerPrefs.GetInt("EnergyVideosToday", 0) + 1);
        PlayerPrefs.SetString("LastEnergyVideoDate", System.DateTime.Now.ToString());
    }

    public void OnCloseButton()
    {
        try
        {
            debugNullFlag = 0;
            if (OnClose != null)
            {
                OnClose();
            }

            debugNullFlag = 1;
            // Destroys the parent, which holds the whole shop screen.
            Destroy(transform.parent.gameObject);
            debugNullFlag = 2;
            // Outside a match (no MatchGamePlay_LS instance), the main tabs are shown again.
            if (MatchGamePlay_LS.Instance == null)
            {
                MainTabsMNG.Instance.ShowAllTabs();
            }
        }
        catch (System.NullReferenceException ex)
        {
            // A null reference in any step is logged with the step number instead of being
            // rethrown.
            SSHeroCrashlytics.Log(ex, "[Excepcion en ShopGUI OnCloseButton]: \n", debugNullFlag);
        }

    }
}
