/*
 * A popup that offers to unlock a story-mode season for coins. Init shows how many stars are still
 * missing, and SetupButtons wires both buttons. The price is the number of missing stars times a
 * per-star coin cost. If the player has enough coins, OK spends them, marks the season unlocked,
 * returns to the map, saves, reports a buy event and closes the popup. If not, OK opens the coin
 * shop and leaves the popup open. The close button reports an unlock_season event, runs the cancel
 * callback and destroys the popup.
 */
using Facebook.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuySeasonGUI : MonoBehaviour
{
    public Text DescriptionText;
    public Text ButtonPriceText;
    public string DescriptionKey;
    public Button OkButton;
    public Button CloseButton;

    public void Init(int season, SeasonInfoGUI seasonGUI, Action buttonAction = null, Action buttonCancel = null)
    {
        // The star requirement is cumulative per season: season 3 needs three times
        // STARS_NEEDED_PER_SEASON minus every star already earned, so stars from earlier seasons
        // count toward it.
        int starsNeeded = SSHeroValues.STARS_NEEDED_PER_SEASON * season - SSHProgressData.Instance.GetTotalStars(); 
        DescriptionText.text = Localization.Get(DescriptionKey).Replace("{0}", starsNeeded.ToString());
        
        SetupButtons(season, seasonGUI, buttonAction, buttonCancel);
    }
    public void Close()
    {
        Destroy(gameObject);
    }

    public void SetupButtons(int season, SeasonInfoGUI seasonGUI, Action buttonAction, Action buttonCancel)
    {
        // This recomputes the same missing-star count as Init. For example, 4 missing stars cost 4
        // × UNLOCK_NEW_SEASON_STAR_COST coins.
        int starsNeeded =  SSHeroValues.STARS_NEEDED_PER_SEASON * season - SSHProgressData.Instance.GetTotalStars(); 
        int price = starsNeeded * SSHeroValues.UNLOCK_NEW_SEASON_STAR_COST;

        ButtonPriceText.text = price.ToString();
        

        OkButton.onClick.AddListener(() =>
        {
            // The coin balance is read when the button is clicked, not when the popup is built, so
            // coins bought in the shop meanwhile are counted.
            if (SSHProgressData.Instance.Coins >= price)
            {
                
                // Coins are deducted locally before the payment call. The season is then unlocked
                // and saved right away, without waiting for either payment callback.
                SSHProgressData.Instance.SpendCoins(price);
                PlayfabManager.Instance.PayForNewSeason(season, () => { }, () =>
                {
                    // The second callback reloads progress from the cloud and forces a currency
                    // sync, which replaces local coin and season state with the server's.
                    SSHProgressData.Instance.CloudLoad();
                    SSHProgressData.Instance.ForceCurrencySync();
                });
                SSHProgressData.Instance.SetSeasonUnlocked(season);
                SSHMenu.Instance.GoToMap(false, false, true);
                SSHProgressData.Instance.PlayfabSaveData();
                
                DeltaDnaData.SetBuyParameters("SEASON", "SEASON", 1, price, "COIN");             
                SSHDeltaDna.Instance.SendEvent(DeltaDnaTypes.Events.buy);
                
                buttonAction?.Invoke();
                
                Close();
            }
            else
            {
                // Analytics tracks the coin shop while it is open and switches back to Map when
                // the shop's close callback runs.
                DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.CoinsShop);
                PopupLauncher.ShopPopup(SSHMenu.Instance.MapUI.Popup02, ShopContent.ShopProduct.ProductType.COIN, () =>
                {
                    DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Map);
                });
            }
        });

        
        CloseButton.onClick.AddListener(() =>
        {
            // Cancelling still reports an unlock_season event, tagged with the "old_season"
            // parameter.
            DeltaDnaData.SaveSeasonUnlockParameter("old_season");
            SSHDeltaDna.Instance.SendEvent(DeltaDnaTypes.Events.unlock_season);
            
            buttonCancel?.Invoke();
            
            Close();
        });
    }
}
