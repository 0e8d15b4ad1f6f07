/*
 * Carries out shop purchases. Buy records the pressed slot and dispatches on the product's type to
 * a coin, like or energy handler. Each handler then branches on the product's currency: real money
 * goes through IAPManager, coins are checked against SSHProgressData and then synced with
 * PlayfabManager, and a rewarded video goes through AdsManager. Rewards and prices are applied to
 * SSHProgressData before the matching ShopGUI callback runs, because those callbacks work out the
 * starting HUD values by undoing them. Video offers are capped per day by counters that ShopGUI
 * writes to PlayerPrefs and AreThereAvailableVideos reads. Refusals and failures show a popup in
 * MatchUI when the MatchArt scene is loaded, and in the map UI otherwise.
 */
using Debugger = Telvano.Debugging.Debugger;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Telvano.IAP;
using Telvano.Ads;

public class Shop : Singleton<Shop>
{
    /// <summary>
    /// Taken from the same GameObject in Start; Buy and every handler dereference it, so a purchase
    /// cannot run before Start has filled it.
    /// </summary>
    private ShopGUI m_shopGUI;
    /// <summary>
    /// These two hold the GUI callback across a rewarded video; the ad's success handler calls
    /// whichever callback was stored last.
    /// </summary>
    private BuyCoinsCallback m_buyCoinCallback;
    private BuyEnergyCallback m_buyEnergyCallback;

    /// <summary>
    /// The slot that started the purchase. Async success handlers read this field when they run, so
    /// they pass on the most recently pressed button, whose position the GUI uses as the start of
    /// its flying-icon effect.
    /// </summary>
    private GameObject m_pressedButton;

    /// <summary>
    /// fromAd tells the GUI that the reward came from a rewarded video, which makes it count that
    /// video against the daily limit.
    /// </summary>
    public delegate void BuyCoinsCallback(int amount, GameObject shopButton, bool fromAd);
    /// <summary>
    /// ShopGUI uses amount as the number of flying energy icons. It uses itemPrice as the coins to
    /// animate off the coin label, which is 0 when no coins were spent.
    /// </summary>
    public delegate void BuyEnergyCallback(int amount, int itemPrice, GameObject shopButton,  bool fromAd);
    public delegate void BuyLikesCallback(int itemAmount, int itemPrice, GameObject shopButton);

    private void Start()
    {
        m_shopGUI = GetComponent<ShopGUI>();
    }

	/// <summary>
	/// Called from ShopItemButton; each branch hands the handler the ShopGUI method that will
	/// animate the result.
	/// </summary>
	public void Buy(ShopContent.ShopProduct product, GameObject button)
    {
        m_pressedButton = button;
        if (product.Type == ShopContent.ShopProduct.ProductType.COIN)
        {
            BuyCoinItem(product, m_shopGUI.OnBuyCoinsCallback);
        }
        else if (product.Type == ShopContent.ShopProduct.ProductType.LIKE)
        {
            BuyLikeItem(product, m_shopGUI.OnBuyLikesCallback);
        }
        else if (product.Type == ShopContent.ShopProduct.ProductType.ENERGY)
        {
            BuyEnergyItem(product, m_shopGUI.OnBuyEnergyCallback);
        }
    }

    /// <summary>
    /// Only REAL_MONEY and VIDEO are handled, so a coin product priced in COINS passes through both
    /// branches and nothing happens.
    /// </summary>
    private void BuyCoinItem(ShopContent.ShopProduct product, BuyCoinsCallback callBack)
    {
        if (product.Currency == ShopContent.ShopProduct.CurrencyType.REAL_MONEY)
        {
            // The coin amount is read from the IAP item's "CO" bundle before the purchase starts,
            // so the item must bundle a "CO" amount.
            uint amount = (uint)IAPManager.Instance.GetItem(product.Id).BundledCurrencies["CO"];

            IAPManager.Instance.BuyItem
            (
                product.Id,
                (PurchaseEventArgs args) =>
                {
                    Debugger.Log("SHOP", "Compra exitosa " + product.Id);

                    // Coins are added before the callback because OnBuyCoinsCallback starts its
                    // label at Coins minus amount. For example, with 200 coins and a 500 pack,
                    // Coins becomes 700, the label starts at 200 and animates upward.
                    SSHProgressData.Instance.AddCoins((int)amount, PlayfabManager.CoinsGainReason.IAP);
                    // fromAd is false, so this purchase is not counted as a watched video.
                    callBack((int)amount, m_pressedButton, false);
                    // Delta DNA Transation
                    DeltaDnaData.SetTransactionParameters((int)amount, IAPManager.Instance.GetIsoCurrencyCode(product.Id), IAPManager.Instance.GetPrice(product.Id), product.Id);
                    DeltaDnaData.SetTransactionReceiptParameters(args.purchasedProduct.transactionID, args.purchasedProduct.receipt);
                    Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.transaction);
                    // Para que el game start de la siguiente escena me registre un on pleri pleri pag.
                    SSHProgressData.Instance.JustPaid = true;
                },
                (IAPErrors error) =>
                {
                    // On failure no currency has changed; only closing is re-enabled.
                    m_shopGUI.CloseEnabled = true;
                    Debugger.Log("SHOP", "Error al comprar");
                }
            );
            return;
        }
        if (product.Currency == ShopContent.ShopProduct.CurrencyType.VIDEO)
        {
            // The daily limit is checked here, but the count is only raised by ShopGUI after a
            // successful video, through fromAd = true.
            if (!AreThereAvailableVideos(product.Type))
            {
                if (SceneManager.GetSceneByName("MatchArt").isLoaded)
                { 
                    PopupLauncher.MessagePopup(MatchUI.Popup02, Localization.Get("K_NoMoreVideosToday"));
                }
                else
                {
                    PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Popup02, Localization.Get("K_NoMoreVideosToday"));
                }
                return;
            }

            m_buyCoinCallback = callBack;
            // The loading indicator is hidden again in each of the three ad handlers below.
            SSHMenu.Instance.ShowSmallLoading(Localization.Get("K_LoadingVideo"));

            AdsManager.Instance.RewardedVideo(delegate ()
            {
                Debugger.Log("SHOP", "CoinsShop - rewarded vid exito");
                SSHMenu.Instance.HideSmallLoading();

				// A video always grants the fixed SHOP_COINS_VIDEO_REWARD, not an amount taken
				// from the product.
				SSHProgressData.Instance.AddCoins(SSHeroValues.SHOP_COINS_VIDEO_REWARD, PlayfabManager.CoinsGainReason.COINS_VIDEO_REWARD);
                DeltaDnaData.SetCustomAdParameters("VIDEO_REWARD", "ad_shop", true, SSHeroValues.SHOP_COINS_VIDEO_REWARD); //When in the Coin Shop
                Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.customADSuccess);

                m_buyCoinCallback(SSHeroValues.SHOP_COINS_VIDEO_REWARD, m_pressedButton, true);
            },
            delegate ()
            {
                // Cancelled video: no reward is given and the daily count is unchanged.
                Debugger.Log("SHOP", "CoinsShop - rewarded vid cancelado");
                SSHMenu.Instance.HideSmallLoading();
                DeltaDnaData.SetCustomAdParameters("VIDEO_REWARD", "ad_shop", true, SSHeroValues.SHOP_COINS_VIDEO_REWARD); //When in the Coin Shop
                Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.customADInterrupt);
            },
            delegate ()
            {
                Debugger.Log("SHOP", "CoinsShop - rewarded vid fallo");
                SSHMenu.Instance.HideSmallLoading();
                // Video errors use the Bubble03 element rather than Popup02, again chosen by
                // whether the match scene is loaded.
                if (SceneManager.GetSceneByName("MatchArt").isLoaded)
                {                    
                    PopupLauncher.MessagePopup(MatchUI.Bubble03, Localization.Get("K_RewardedVideoError"));
                }
                else
                {
                    PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Bubble03, Localization.Get("K_RewardedVideoError"));
                }
                DeltaDnaData.SetCustomAdParameters("VIDEO_REWARD", "ad_shop", true, SSHeroValues.SHOP_COINS_VIDEO_REWARD); //When in the Coin Shop
                Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.customADFail);
            });
        }
    }

    /// <summary>
    /// Only coin-priced like products are handled. The price comes from the catalog's "CO" entry
    /// and the likes granted from its "PO" entry.
    /// </summary>
    private void BuyLikeItem(ShopContent.ShopProduct product, BuyLikesCallback callback)
    {
        if (product.Currency == ShopContent.ShopProduct.CurrencyType.COINS)
        {
            var catalogItem = InventoryAndCatalogMNG.Instance.GetCatalogItem(product.Id);
            int productPrice = (int)catalogItem.VirtualCurrencyPrices["CO"];
            int productAmount = (int)catalogItem.BundledVirtualCurrencies["PO"]; // Cuantos me dan

            // A purchase is refused when coins are below the price, e.g. 300 coins against a price
            // of 500; nothing is spent.
            if (SSHProgressData.Instance.Coins < productPrice) // Not enough money
            {
                m_shopGUI.CloseEnabled = true;
                if (SceneManager.GetSceneByName("MatchArt").isLoaded)
                {
                    // The K_NotEnoughCurrency text has its $Currency placeholder replaced with the
                    // localized currency name.
                    PopupLauncher.MessagePopup(MatchUI.Popup02, Localization.Get("K_NotEnoughCurrency").Replace("$Currency", Localization.Get("K_VipShop_Currency")));
                }
                else
                {
                    PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Popup02, Localization.Get("K_NotEnoughCurrency").Replace("$Currency", Localization.Get("K_VipShop_Currency")));
                }
                return;
            }

            // Modifico los likes y las monedas localmente.
            SSHProgressData.Instance.AddPopularityCurrency(productAmount);
            // Likes and coins change locally before the GUI callback and before PlayFab answers.
            // The callback's HUD math assumes both changes are already applied.
            SSHProgressData.Instance.SpendCoins(productPrice);

            // Llamo al callback para actualizar el shopGUI
            callback(productAmount, productPrice, m_pressedButton);

            // Sincronizo con Playfab
            PlayfabManager.Instance.BuyWithCoins(
                product.Id,
                delegate() 
                {
                    // Analytics are sent only once PlayFab confirms the purchase.
                    DeltaDnaData.SetBuyParameters(product.Id, "LIKE", productAmount, productPrice, "COIN");
                    Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.buy);
                },
                delegate()
                {
                    Debugger.Log("SHOP", "Error al comprar " + product.Id);
                    // On a PlayFab error the local change already made is left for
                    // ForceCurrencySync to reconcile.
                    SSHProgressData.Instance.ForceCurrencySync();
                }
            );
        }
    }

    /// <summary>
    /// Handles all three currencies. The coin and video paths both refuse first when energy is
    /// already at MAX_ENERGY_UNITS.
    /// </summary>
    private void BuyEnergyItem(ShopContent.ShopProduct product, BuyEnergyCallback callback)
    {
        if (product.Currency == ShopContent.ShopProduct.CurrencyType.REAL_MONEY)
        {
            IAPManager.Instance.BuyItem
            (
                product.Id,
                (PurchaseEventArgs args) =>
                {
                    Debugger.Log("SHOP", "Compra exitosa " + product.Id);

                    // Esto setea el QuitDateTime o aumenta en 24hs el tiempo de energia infinita.
                    SSHProgressData.Instance.Add24hUnlimitedEnergy();

                    // 10 and 0 reach OnBuyEnergyCallback as ten flying icons and no coin change,
                    // since the label is set to Coins + 0 and lerped to Coins.
                    callback(10, 0, m_pressedButton, false);
                    // Delta DNA Transation
                    DeltaDnaData.SetTransactionParameters(IAPManager.Instance.GetIsoCurrencyCode(product.Id), IAPManager.Instance.GetPrice(product.Id), product.Id);
                    DeltaDnaData.SetTransactionReceiptParameters(args.purchasedProduct.transactionID, args.purchasedProduct.receipt);
                    Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.transaction);
                    // Para que el game start de la siguiente escena me registre un on pleri pleri pag.
                    SSHProgressData.Instance.JustPaid = true;
                },
                (IAPErrors error) =>
                {
                    // Failure changes nothing except re-enabling closing.
                    m_shopGUI.CloseEnabled = true;
                    Debugger.Log("SHOP", "Error al comprar " + product.Id);
                }
            );
        }
        else if (product.Currency == ShopContent.ShopProduct.CurrencyType.COINS)
        {
            var catalogItem = InventoryAndCatalogMNG.Instance.GetCatalogItem(product.Id);
            int productPrice = (int)catalogItem.VirtualCurrencyPrices["CO"];

            // Full energy is checked before coins, so a player at the cap sees K_EnergyAlreadyMax
            // even if they also can't afford the refill.
            if (SSHProgressData.Instance.EnergyUnits >= SSHeroValues.MAX_ENERGY_UNITS)
            {
                string loc = Localization.Get("K_EnergyAlreadyMax");
                m_shopGUI.CloseEnabled = true;

                if (SceneManager.GetSceneByName("MatchArt").isLoaded)
                {
                    PopupLauncher.MessagePopup(MatchUI.Popup02, loc);
                }
                else
                {
                    PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Popup02, loc);
                }
                return;
            }

            if (SSHProgressData.Instance.Coins < productPrice) // Not enough money
            {
                m_shopGUI.CloseEnabled = true;

                if (SceneManager.GetSceneByName("MatchArt").isLoaded)
                {
                    PopupLauncher.MessagePopup(MatchUI.Popup02, Localization.Get("K_NotEnoughCurrency").Replace("$Currency", Localization.Get("K_VipShop_Currency")));
                }
                else
                {
                    PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Popup02, Localization.Get("K_NotEnoughCurrency").Replace("$Currency", Localization.Get("K_VipShop_Currency")));
                }
                return;
            }

            // Coins are spent and energy is filled locally before PlayFab's BuyEnergyRefill
            // replies; on error ForceCurrencySync reconciles.
            SSHProgressData.Instance.SpendCoins(productPrice);
            SSHProgressData.Instance.IncreaseEnergy(PlayfabManager.EnergyGainReason.ENERGY_REFILL_SHOP, SSHeroValues.MAX_ENERGY_UNITS, false, false);
            // 4 becomes the flying-icon count. productPrice lets the GUI put the coin label back
            // at its pre-purchase value and count it down.
            callback(4, productPrice, m_pressedButton, false);

            // Sincronizo con Playfab
            PlayfabManager.Instance.BuyEnergyRefill(
                delegate(){
                    // The analytics amount is MAX_ENERGY_UNITS whatever the energy level was
                    // before the refill.
                    DeltaDnaData.SetBuyParameters(product.Id, "ENERGY", SSHeroValues.MAX_ENERGY_UNITS, productPrice, "COIN");
                    Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.buy);
                },
                delegate()
                {
                    SSHProgressData.Instance.ForceCurrencySync();
                }
            );
        }
        else if (product.Currency == ShopContent.ShopProduct.CurrencyType.VIDEO)
        {
            // Energy videos are refused at full energy before the daily video limit is even
            // checked.
            if (SSHProgressData.Instance.EnergyUnits >= SSHeroValues.MAX_ENERGY_UNITS)
            {
                string loc = Localization.Get("K_EnergyAlreadyMax");
                m_shopGUI.CloseEnabled = true;

                if (SceneManager.GetSceneByName("MatchArt").isLoaded)
                {
                    PopupLauncher.MessagePopup(MatchUI.Popup02, loc);
                }
                else
                {
                    PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Popup02, loc);
                }
                return;
            }

            if (!AreThereAvailableVideos(product.Type))
            {
                m_shopGUI.CloseEnabled = true;
                if (SceneManager.GetSceneByName("MatchArt").isLoaded)                    
                {
                    PopupLauncher.MessagePopup(MatchUI.Popup02, Localization.Get("K_NoMoreVideosToday"));
                }
                else
                {
                    PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Popup02, Localization.Get("K_NoMoreVideosToday"));
                }
                return;
            }

            // The callback is stored so the success handler below can invoke it after the ad
            // finishes.
            m_buyEnergyCallback = callback;
            SSHMenu.Instance.ShowSmallLoading(Localization.Get("K_LoadingVideo"));

            AdsManager.Instance.RewardedVideo(delegate ()
            {
                Debugger.Log("SHOP", "EnergyShop - rewarded vid");
                SSHMenu.Instance.HideSmallLoading();
                // Grants ENERGY_VIDEO_REWARD energy; the 2 passed to the GUI callback only sets
                // how many icons fly.
                SSHProgressData.Instance.IncreaseEnergy(PlayfabManager.EnergyGainReason.ENERGY_VIDEO_REWARD, SSHeroValues.ENERGY_VIDEO_REWARD, false, false);
                DeltaDnaData.SetCustomAdParameters("VIDEO_REWARD", "ad_shop", false, SSHeroValues.ENERGY_VIDEO_REWARD);
                Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.customADSuccess);
                // En el shop GUI sumo las video rewards
                m_buyEnergyCallback(2, 0, m_pressedButton, true);
            },
            delegate ()
            {
                SSHMenu.Instance.HideSmallLoading();
                DeltaDnaData.SetCustomAdParameters("VIDEO_REWARD", "ad_shop", false, SSHeroValues.ENERGY_VIDEO_REWARD);
                Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.customADInterrupt);
            },
            delegate ()
            {
                SSHMenu.Instance.HideSmallLoading();
                if (SceneManager.GetSceneByName("MatchArt").isLoaded)
                    PopupLauncher.MessagePopup(MatchUI.Bubble03, Localization.Get("K_RewardedVideoError"));
                else
                    PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Bubble03, Localization.Get("K_RewardedVideoError"));
                DeltaDnaData.SetCustomAdParameters("VIDEO_REWARD", "ad_shop", false, SSHeroValues.ENERGY_VIDEO_REWARD);
                Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.customADFail);
            });
        }
    }

    /// <summary>
    /// Keeps one per-day counter for each reward type in PlayerPrefs. ShopGUI stores the last-video
    /// date as DateTime.Now.ToString(), and it is parsed back here; when nothing is stored,
    /// DateTime.MinValue is used, so the counter is reset. The result is whether the counter is
    /// still below the type's daily cap: with COIN_VIDEOS_PER_DAY = N, after N coin videos today
    /// this returns false until the stored date is earlier than today.
    /// </summary>
    private bool AreThereAvailableVideos(ShopContent.ShopProduct.ProductType productType)
    {
        if (productType == ShopContent.ShopProduct.ProductType.COIN)
        {
            string lastCoinVideoDate = "LastCoinVideoDate";
            if (System.DateTime.Parse(PlayerPrefs.GetString(lastCoinVideoDate, System.DateTime.MinValue.ToString())).Date < System.DateTime.Now.Date)
            {
                // Only the count is reset. The stored date stays old until the next video writes a
                // new one, so the reset repeats on each check until then.
                PlayerPrefs.SetInt("CoinVideosToday", 0);
            }
            return PlayerPrefs.GetInt("CoinVideosToday", 0) < SSHeroValues.COIN_VIDEOS_PER_DAY;
        }
        else if (productType == ShopContent.ShopProduct.ProductType.ENERGY)
        {
            string lastEnergyVideoDate = "LastEnergyVideoDate";
            if (System.DateTime.Parse(PlayerPrefs.GetString(lastEnergyVideoDate, System.DateTime.MinValue.ToString())).Date < System.DateTime.Now.Date)
            {
                PlayerPrefs.SetInt("EnergyVideosToday", 0);
            }
            return PlayerPrefs.GetInt("EnergyVideosToday", 0) < SSHeroValues.ENERGY_VIDEOS_PER_DAY;
        }
        // LIKE never has videos available.
        return false;
    }
}
