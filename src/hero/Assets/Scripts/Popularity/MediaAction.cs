/*
 * Drives one purchasable media-action button whose catalog entry and item ID come from its
 * parent's sibling index. Three states map onto animator bools. The state is set from inventory
 * ownership and a pending reward, and is checked again when the manager raises OnRewardAvailable.
 * Pressing while OFF buys with coins: the local state, inventory and coins change first, then the
 * server purchase runs, and a failure re-fetches inventory. Too few coins shows a message that
 * leads to the coin shop.
 */
using Telvano;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MediaAction : MonoBehaviour, IPointerDownHandler, IPointerUpHandler 
{
    #region Enums
    /// <summary>
    /// OFF is buyable, ON is owned, and WAITING means not owned while a reward is pending; only OFF
    /// reacts to presses.
    /// </summary>
    public enum MediaActionState
    {
        OFF,
        ON,
        WAITING
    }
    #endregion

    #region fields
    private int m_percentageBonus;
    private int m_cost;
    private string m_playfabItemID;
    private MediaActionState m_state;

    public MediaActionState State
    {
        get
        {
            return m_state;
        }
        set
        {
            m_state = value;

            // m_state is stored even without an Animator. WAITING sets only Disable, so a Buy flag
            // left by an earlier ON stays set.
            Animator anim = GetComponent<Animator>();
            if (anim == null)
                return;

            switch (value)
            {
                case MediaActionState.ON:
                    anim.SetBool("Buy", true);
                    break;
                case MediaActionState.OFF:
                    anim.SetBool("Buy", false);
                    anim.SetBool("Disable", false);
                    break;
                case MediaActionState.WAITING:
                    anim.SetBool("Disable", true);
                    break;
            }
        }
    }

    [Header("Visual references")]
    [SerializeField]
    private Text m_labelBonus;
    [SerializeField]
    private Text m_labelCost;

    #endregion

    #region Methods

    // Use this for initialization
    void Start()
    {
        // The parent's position picks the entry: index 0 gives catalog[0] and item "MediaAction1",
        // so parent order must match catalog order.
        int index = transform.parent.GetSiblingIndex();

        List<InventoryAndCatalogMNG.SSHCatalogItem> catalog = InventoryAndCatalogMNG.Instance.PopularityConsumibleCatalog;
        InventoryAndCatalogMNG.SSHCatalogItem entry = catalog[index];

        m_playfabItemID = "MediaAction" + (index + 1);

        // CheckState only ever moves to ON or WAITING, never back to OFF.
        CheckState();

        SSHPopularityMNG.Instance.OnRewardAvailable += CheckStateWithRewardAvailable;

        m_cost = (int)entry.CoinCost;
        m_labelCost.text = m_cost.ToString();

        // The bonus fraction is scaled to a whole percent, e.g. 0.25 becomes "+25%".
        m_percentageBonus = (int)((float)entry.CustomData.Bonus * 100);
        m_labelBonus.text = string.Format("+{0}%", m_percentageBonus);
    }

    void CheckStateWithRewardAvailable()
    {
        CheckState(true);
    }

    void CheckState(bool rewardAvailable = false)
    {
        if (InventoryAndCatalogMNG.Instance.OwnItem(m_playfabItemID))
        {
            State = MediaActionState.ON;
        }
        else if (rewardAvailable || SSHPopularityMNG.Instance.CurrentPopularityReward.TotalCurrencyEarn > 0)
        {
            State = MediaActionState.WAITING;
        }
    }

    public void OnButtonPressed()
    {
        switch (State)
        {
            case MediaActionState.OFF:
                BuyMediaAction();
                break;
            case MediaActionState.ON:
                break;
            case MediaActionState.WAITING:
                break;
        }
    }

    // Buy with coins
    private void BuyMediaAction()
    {
        // Strictly greater, so a cost equal to the coins held is allowed.
        if (m_cost > SSHProgressData.Instance.Coins)
        {
            string currency = Localization.Get("K_VipShop_Currency").ToLower();
            string message = Localization.Get("K_NotEnoughCurrency").Replace("$Currency", currency);

            PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Bubble03, message, () =>
            {
                // Closing the message hides the tabs and opens the coin shop.
                MainTabsMNG.Instance.HideAllTabs();
                PopupLauncher.ShopPopup(SSHMenu.Instance.MapUI.Popup02, ShopContent.ShopProduct.ProductType.COIN, null);
            });

            SSHSound.NoCoins();
        }
        else
        {
            // Local state changes before the server confirms, so the button shows ON at once.
            State = MediaActionState.ON;

            InventoryAndCatalogMNG.Instance.AddItemToInventory(m_playfabItemID);
            SSHProgressData.Instance.SpendCoins(m_cost);
            SSHSound.ButtonBuy();

            PlayfabManager.Instance.BuyWithCoins(m_playfabItemID, () =>
            {
                // send delta event
                DeltaDnaData.SetBuyParameters(m_playfabItemID, "MEDIA_ACTION", 1, m_cost, "COIN");
                // Analytics are sent only from the success callback.
                SSHDeltaDna.Instance.SendEvent(DeltaDnaTypes.Events.buy);
            }, OnBuyFailed);
        }
    }

    void OnBuyFailed()
    {
        // Re-fetches inventory and passes ForceCurrencySync to run after the fetch.
        InventoryAndCatalogMNG.Instance.FetchInventory(SSHProgressData.Instance.ForceCurrencySync);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GetComponent<Animator>().SetBool("Pressed", true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GetComponent<Animator>().SetBool("Pressed", false);
    }

    /// <summary>
    /// Without this the manager event would keep a handler for a destroyed button.
    /// </summary>
    private void OnDestroy()
    {
        SSHPopularityMNG.Instance.OnRewardAvailable -= CheckStateWithRewardAvailable;
    }
    #endregion
}
