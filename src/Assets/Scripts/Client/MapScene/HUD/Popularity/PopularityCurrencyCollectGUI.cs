/*
 * Shows the popularity currency payout popup and requests the collection through PlayfabManager.
 * Show finds child widgets, fills labels from the given popularity data and the catalog, locks the
 * collect button and starts a timed sequence: slot animations, a count-up of the base bonus, then
 * a count of the total, after which the button unlocks and the double-reward panel appears.
 * Collect or CollectWithVideo sends the claim, refreshes popularity and inventory, destroys the
 * popup and plays the flying-likes effect. The slot label arrays, the sorted catalog list and the
 * ownership flags are all read by slot position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class PopularityCurrencyCollectGUI : MonoBehaviour
{

    #region references
    Text m_totalLikesEarnLabel;
    Text m_videoRewardLabel2x;
    GameObject m_videoReward;
    Text m_baseBonusLabel;
    /// <summary>
    /// Parent of the current rank icon; SetData destroys its first child before adding a new icon,
    /// so icons don't stack when the popup is shown again.
    /// </summary>
    GameObject m_rankPrefab;
    Button m_okButton;
    #endregion

    #region private properties
    private int m_totalBonus;
    private int m_baseBonus;
    private int m_baseRankLikes;
    private int m_mediaActionsBonus;
    /// <summary>
    /// Catalog items sorted with owned items first, each group by descending bonus;
    /// m_mediaActionIsOwned holds the matching ownership flag at each index.
    /// </summary>
    private List<InventoryAndCatalogMNG.SSHCatalogItem> m_orderedMediaActions;
    private bool[] m_mediaActionIsOwned;
    #endregion

    #region properties
    [SerializeField]
    GameObject[] m_mediaActionsSlots;
    Text[] m_mediaActionsActivatedBonusLabels;
    Text[] m_mediaActionsDeactivatedBonusLabels;
    Text[] m_mediaActionsActivatedLabels;
    Text[] m_mediaActionsDeactivatedLabels;
    GameObject m_loadingPanel;
    #endregion

    #region public methods
    public void Show(SSHProgressDataModels.SSHCurrentPopularity currentPopularity)
    {
        SetReferences();
        SetData(currentPopularity);
        // The button stays locked until the total count-up in AnimateTotalCollected finishes, so
        // the player can't collect partway through the animation.
        m_okButton.interactable = false;
        m_okButton.GetComponent<Animator>().SetTrigger("Disabled");
        gameObject.SetActive(true);
        // Must follow SetActive(true), because Unity cannot start a coroutine on an inactive
        // GameObject.
        StartCoroutine(BeginAnimations());
    }

    IEnumerator BeginAnimations()
    {
        yield return new WaitForSeconds(1);
        for (int i = 0; i < m_mediaActionsSlots.Length; i++)
        {
            // Owned items sort first, so the leading slots play "Activated"; the 0.15 s wait
            // staggers the slot reveals.
            string trigger = m_mediaActionIsOwned[i] ? "Activated" : "Deactivated";
            m_mediaActionsSlots[i].GetComponent<Animator>().SetTrigger(trigger);
            yield return new WaitForSeconds(0.15f);

        }
        yield return new WaitForSeconds(0.1f);
        AnimateCollected();
    }
    #endregion

    #region private methods
    void SetReferences()
    {

        const string path = "Container/Body/";

        m_totalLikesEarnLabel = transform.Find(path + "ContainerBonusTotal/TotalCollectedLikes/LabelBonus").GetComponent<Text>();
        m_baseBonusLabel = transform.Find(path + "ContainerBonusRank/BonusBaseRank/LabelBonus").GetComponent<Text>();
        m_rankPrefab = transform.Find(path + "ContainerBonusTotal/TotalCollectedLikes/IconContainer").gameObject;

        m_mediaActionsActivatedLabels = new Text[m_mediaActionsSlots.Length];
        m_mediaActionsDeactivatedLabels = new Text[m_mediaActionsSlots.Length];
        m_mediaActionsActivatedBonusLabels = new Text[m_mediaActionsSlots.Length];
        m_mediaActionsDeactivatedBonusLabels = new Text[m_mediaActionsSlots.Length];

        for (int i = 0; i < m_mediaActionsSlots.Length; i++)
        {

            m_mediaActionsActivatedLabels[i] = m_mediaActionsSlots[i].transform.Find("BonusActivatedMedia/LabelMediaName").GetComponent<Text>();
            m_mediaActionsDeactivatedLabels[i] = m_mediaActionsSlots[i].transform.Find("BonusDeactivatedMedia/LabelMediaName").GetComponent<Text>();
            m_mediaActionsActivatedBonusLabels[i] = m_mediaActionsSlots[i].transform.Find("BonusActivatedMedia/LabelBonus").GetComponent<Text>();
            m_mediaActionsDeactivatedBonusLabels[i] = m_mediaActionsSlots[i].transform.Find("BonusDeactivatedMedia/LabelBonus").GetComponent<Text>();
        }

        m_okButton = transform.Find("Container/Body/Footer/CollectButton").GetComponent<Button>();
        m_okButton.onClick.AddListener(OnContinueClick);
        m_videoReward = transform.Find("Container/BonusLikes").gameObject;
        m_videoRewardLabel2x = transform.Find("Container/BonusLikes/LabelLikesValue").GetComponent<Text>();

    }

    void SetData(SSHProgressDataModels.SSHCurrentPopularity currentPopularity)
    {

        m_baseRankLikes = Singleton<SSHPopularityMNG>.Instance.GetCurrentRange().CurrencyEarnBonus;
        m_totalLikesEarnLabel.text = m_baseRankLikes.ToString();

        m_baseBonus = currentPopularity.BaseCurrencyEarn;
        m_baseBonusLabel.text = m_baseBonus.ToString();

        m_totalBonus = currentPopularity.TotalCurrencyEarn;
        // The media-action share is what remains of the total after the base and rank parts, e.g.
        // total 150, base 100 and rank 20 give 30.
        m_mediaActionsBonus = m_totalBonus - m_baseBonus - m_baseRankLikes;

        if (m_rankPrefab.transform.childCount > 0)
            Destroy(m_rankPrefab.transform.GetChild(0).gameObject);

        int currentRangeIndex = Singleton<SSHPopularityMNG>.Instance.GetCurrentRangeIndex();
        Instantiate(AssetReferences.Instance.avatarRanges[currentRangeIndex], m_rankPrefab.transform);

        var mediaActions = Singleton<InventoryAndCatalogMNG>.Instance.PopularityConsumibleCatalog.ToList();
        // OrderBy puts unowned (false) before owned (true), and ThenBy sorts by ascending bonus.
        // Reverse then yields owned items first, each group by descending bonus, e.g. owned 0.1
        // and 0.3 plus unowned 0.2 become 0.3, 0.1, 0.2.
        m_orderedMediaActions = mediaActions.OrderBy(mediaAction => Singleton<InventoryAndCatalogMNG>.Instance.OwnItem(mediaAction.ItemId)).ThenBy(mediaAction => mediaAction.CustomData.Bonus).ToList();
        m_orderedMediaActions.Reverse();

        m_mediaActionIsOwned = new bool[m_orderedMediaActions.Count];
        for (int i = 0; i < m_mediaActionIsOwned.Length; i++)
        {
            m_mediaActionIsOwned[i] = Singleton<InventoryAndCatalogMNG>.Instance.OwnItem(m_orderedMediaActions[i].ItemId);
        }

        for (int i = 0; i < m_mediaActionsSlots.Length; i++)
        {
            // Bonus is a fraction: 0.25 shows as "+25%", and the int cast drops any remainder.
            string bonus = string.Format("+{0}%", (int)(m_orderedMediaActions[i].CustomData.Bonus * 100));
            m_mediaActionsActivatedBonusLabels[i].text = bonus;
            m_mediaActionsDeactivatedBonusLabels[i].text = bonus;

            string name = Localization.Get("K_Finances_SocialAction_0" + m_orderedMediaActions[i].ItemId.Last());
            m_mediaActionsActivatedLabels[i].text = name;
            m_mediaActionsDeactivatedLabels[i].text = name;
        }

        // The video panel advertises double the total, e.g. 300 for a total of 150.
        m_videoRewardLabel2x.text = (m_totalBonus * 2).ToString();
    }

    void AnimateCollected()
    {
        foreach (var slot in m_mediaActionsSlots)
        {
            slot.GetComponent<Animator>().SetBool("Glowing", true);
        }

        float duration = 20f;

        int currentBaseRankLikes = m_baseBonus;
        // Math.Max keeps the target at or above the base, so a negative media share never counts
        // the label down; base 100 with a media share of 30 counts from 100 to 130.
        int missingBaseRankLikes = Math.Max((m_mediaActionsBonus + m_baseBonus), m_baseBonus);
        // Speed is the gap divided by 20, clamped to 0.5–1: a gap of 30 gives 1.5, clamped to 1; a
        // gap of 10 gives 0.5.
        float baseSpeed = Mathf.Clamp((missingBaseRankLikes - currentBaseRankLikes) / duration, 0.5f, 1f);
        // Invoke finds the method by its name string, so renaming AnimateTotalCollected breaks
        // this chain without a compile error.
        SSHEffects.TextNumberLerp(m_baseBonusLabel, currentBaseRankLikes, missingBaseRankLikes, baseSpeed, () => Invoke("AnimateTotalCollected", 0.5f));


    }

    void AnimateTotalCollected()
    {
        foreach (var slot in m_mediaActionsSlots)
        {
            slot.GetComponent<Animator>().SetBool("Glowing", false);
        }

        float duration = 20f;

        int currentTotalLikesEarnThisRange = m_baseRankLikes;
        int missingTotalLikesEarnThisRange = m_totalBonus;
        // The same rule with limits 1–2: a total of 150 from a rank value of 20 is a gap of 130,
        // giving 6.5, clamped to 2.
        float totalSpeed = Mathf.Clamp((missingTotalLikesEarnThisRange - currentTotalLikesEarnThisRange) / duration, 1f, 2f);
        GetComponent<Animator>().SetBool("LikeBeating", true);
        SSHEffects.TextNumberLerp(m_totalLikesEarnLabel, currentTotalLikesEarnThisRange, missingTotalLikesEarnThisRange, totalSpeed,
            () =>
            {
                m_okButton.interactable = true;
                m_okButton.GetComponent<Animator>().SetTrigger("Normal");
                GetComponent<Animator>().SetBool("LikeBeating", false);
            });
        // Runs alongside the total count-up and drains the base label from base plus media share
        // down to zero at the same speed.
        SSHEffects.TextNumberLerp(m_baseBonusLabel, (m_mediaActionsBonus + m_baseBonus), 0, totalSpeed, null);

        // The delay in seconds is the speed value plus 0.1, e.g. 2.1 for a speed of 2.
        Invoke("ActivateVideoReward", totalSpeed + 0.1f);
    }

    void ActivateVideoReward()
    {
        m_videoReward.SetActive(true);
    }
    #endregion

    #region callbacks
    void OnContinueClick()
    {
        Collect();
    }
    void Collect()
    {
        // Locked while the request runs, so repeated clicks don't send more claims; the failure
        // callback unlocks it.
        m_okButton.interactable = false;

        m_loadingPanel = Instantiate(AssetReferences.Instance.LoadingPanel, SSHMenu.Instance.MapUI.Popup02);

        PlayfabManager.Instance.CollectPopularityCurrency(
            (result) =>
            {

                Singleton<SSHPopularityMNG>.Instance.ConsumeMediaActions();

                Singleton<SSHPopularityMNG>.Instance.UpdateReward(
                    () =>
                    {
                        Singleton<InventoryAndCatalogMNG>.Instance.FetchInventory(null);

                        Destroy(m_loadingPanel);

                        // Unity defers Destroy to the end of the frame, so FX below still runs and
                        // can read m_okButton's position.
                        Destroy(gameObject);
                        FX();
                    });
            },
            () =>
            {
                Destroy(m_loadingPanel);
                m_okButton.interactable = true;
            }
        );
    }


    public void CollectWithVideo()
    {
        SSHMenu.Instance.ShowSmallLoading(Localization.Get("K_LoadingVideo"));
        // RewardedVideo gets three callbacks. The first hides the small loader, then records the
        // video watch and collects. The second only hides the loader. The third also shows an
        // error popup.
        Telvano.Ads.AdsManager.Instance.RewardedVideo(() =>
        {
            SSHMenu.Instance.HideSmallLoading();
            Telvano.Ads.AdsManager.Instance.PreloadRewardedVideo();
            m_loadingPanel = Instantiate(AssetReferences.Instance.LoadingPanel, SSHMenu.Instance.MapUI.Popup02);

            PlayfabManager.Instance.WatchPopularityVideo(() =>
            {
                PlayfabManager.Instance.CollectPopularityCurrency(
                    (result) =>
                    {
                        // Takes the amount from the collect result, so FX counts up the returned
                        // total rather than the one shown when the popup opened.
                        m_totalBonus = result.TotalCurrencyEarn;

                        Singleton<SSHPopularityMNG>.Instance.ConsumeMediaActions();

                        Singleton<SSHPopularityMNG>.Instance.UpdateReward(() =>
                        {

                            Singleton<InventoryAndCatalogMNG>.Instance.FetchInventory(null);

                            Destroy(m_loadingPanel);

                            Destroy(gameObject);
                            FX();
                        });
                    },
                    () =>
                    {
                        Destroy(m_loadingPanel);
                        m_okButton.interactable = true;
                    }
                );
            },
            () =>
            {
                Destroy(m_loadingPanel);
                m_okButton.interactable = true;
            });
        },
        () =>
        {
            SSHMenu.Instance.HideSmallLoading();
        },
        () =>
        {
            PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Popup01, Localization.Get("K_RewardedVideoError"), null);
            SSHMenu.Instance.HideSmallLoading();
        },
        null);

    }

    void FX()
    {
        var amount = m_totalBonus;
        var flyingLikes = (int)Telvano.RMath.RemapClamped(amount, 100, 1000, 10, 30);
        var likesBefore = SSHProgressData.Instance.PopularityCurrency;
        var likesAmount = likesBefore;
        var coinText = SSHMenu.Instance.GetCurrentPopularityCurrencyLabel();

        SSHEffects.Likes(
            m_okButton.transform.position,
            SSHMenu.Instance.GetPopularityCurrencyIconPosition(),
            flyingLikes,
            1f,
            () =>
            {
                // The label is updated only if the HUD returned one; the sounds play on every run.
                if (coinText != null)
                {

                    // Each run adds amount/flyingLikes (integer division), capped at the target.
                    // When the next step would reach the target, the label snaps to the exact
                    // total and a currency sync is forced, so the division remainder is never
                    // lost. For example, amount 150 with 10 likes steps by 15, and the 9th run
                    // snaps to before+150.
                    likesAmount = Mathf.Min(likesAmount + (amount / flyingLikes), likesBefore + amount);
                    if (likesAmount + (amount / flyingLikes) >= likesBefore + amount)
                    {
                        likesAmount = likesBefore + amount;
                        SSHProgressData.Instance.ForceCurrencySync();
                    }

                    coinText.text = likesAmount.ToString();
                    SSHMenu.Instance.HUD.PlayLikesTween();
                }
                SSHSound.ButtonBuy();
                SSHSound.LikesHud(0.75f);
            });
    }
    #endregion
}
