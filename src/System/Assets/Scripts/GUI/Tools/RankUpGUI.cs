/*
 * Builds the rank-up popup when it starts. It shows the current range's big emblem, the likes
 * bonus for that range and progress toward the next range, and lists the customization items tied
 * to the current range index, playing a coin sound for each one. Close destroys the popup and runs
 * the callback given to Init, so Init should be called before the player can close it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SSHProgressDataModels;
using System;
using Telvano.CharacterCustomization;

public class RankUpGUI : MonoBehaviour
{
    [SerializeField]
    GameObject m_itemPrefab;
    [SerializeField]
    GameObject m_rankContainer;
    [SerializeField]
    Text m_likesEarnThisRange;
    [SerializeField]
    Slider m_newRankSlider;
    [SerializeField]
    Text m_sliderText;
    [SerializeField]
    GameObject m_itemsContent;

    List<GameObject> m_items;

    System.Action m_closeAction;

    public void Init(System.Action closeAction)
    {
        m_closeAction = closeAction;
    }

    void Start()
    {
        m_items = new List<GameObject>();

        // Only the first existing child is removed, which clears the emblem left in the container
        // before the current range's emblem is instantiated by range index.
        if (m_rankContainer.transform.childCount > 0)
        {
            Destroy(m_rankContainer.transform.GetChild(0).gameObject);
        }

        int rangeIndex = Singleton<SSHPopularityMNG>.Instance.GetCurrentRangeIndex();
        Instantiate(AssetReferences.Instance.bigRanges[rangeIndex], m_rankContainer.transform);

        SSHPopularityRange range = Singleton<SSHPopularityMNG>.Instance.GetCurrentRange();
        m_likesEarnThisRange.text = "+" + range.CurrencyEarnBonus + " " + Localization.Get("K_LikesRankInfo");

        SSHPopularityRange[] r = Singleton<SSHPopularityMNG>.Instance.GetCurrentAndNextRanges();
        SSHPopularityRange currentRange = r[0];
        SSHPopularityRange nextRange = r[1];

        // Progress is measured within the current range. With a current minimum of 100, a next
        // minimum of 300 and popularity 150, the text reads 150/300 and the slider is
        // (150-100)/(300-100)=0.25. The float cast makes the division fractional.
        if (nextRange != null)
        {
            m_sliderText.text = string.Format("{0}/{1}", Singleton<SSHPopularityMNG>.Instance.CurrentPopularity, nextRange.MinPopularityRange);
            m_newRankSlider.value = (float)(Singleton<SSHPopularityMNG>.Instance.CurrentPopularity - currentRange.MinPopularityRange) / (nextRange.MinPopularityRange - currentRange.MinPopularityRange);
        }
        else
        {
            // A null next range means there is no range above this one, so the target shows as
            // infinity and the slider is full.
            m_sliderText.text = string.Format("{0}/{1}", Singleton<SSHPopularityMNG>.Instance.CurrentPopularity, "∞");
            m_newRankSlider.value = 1;
        }

        FillUnlockedItems();
    }

    /// <summary>
    /// Lists active customization items whose catalog MinRange equals the current range index.
    /// Items with no catalog entry or no custom data are skipped. Each item is shown locked with
    /// its button disabled. m_items must already exist, which Start ensures by creating it first.
    /// </summary>
    void FillUnlockedItems()
    {
        foreach (CustomizationItemData item in CharacterCustomization.Instance.Items)
        {
            if (item.Active)
            {
                InventoryAndCatalogMNG.SSHCatalogItem catalogItem = Singleton<InventoryAndCatalogMNG>.Instance.GetCatalogItem(item.ID);
                int minRange = 0;

                if (catalogItem != null && catalogItem.CustomData != null)
                {
                    minRange = catalogItem.CustomData.MinRange;

                    if (minRange == Singleton<SSHPopularityMNG>.Instance.GetCurrentRangeIndex())
                    {
                        GameObject g = Instantiate(m_itemPrefab, m_itemsContent.transform);
                        PersonalizationItem itemGUI = g.AddComponent<PersonalizationItem>();
                        itemGUI.Init(item.ID);
                        itemGUI.SetGUIState(PersonalizationItem.GUIState.Locked);
                        itemGUI.GetComponent<Button>().interactable = false;

                        m_items.Add(g);
                    }
                }
            }
        }

        StartCoroutine(AnimateItems());
    }

    /// <summary>
    /// Waits one second, then plays a coin sound per listed item, 0.15 s apart; three items sound
    /// at 1.0, 1.15 and 1.30 s. With no items it plays nothing.
    /// </summary>
    IEnumerator AnimateItems()
    {
        yield return new WaitForSeconds(1);

        foreach (GameObject item in m_items)
        {
            SSHSound.Coin(0.75f);
            yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the close callback still runs after
    /// it. The callback is optional.
    /// </summary>
    public void OnCloseButton()
    {
        Destroy(this.gameObject);

        if (m_closeAction != null)
        {
            m_closeAction();
        }
    }
}
