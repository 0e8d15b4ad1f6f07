/*
 * Draws one segment of a popularity progress bar and the reward at its upper end. Fill takes the
 * segment's bounds plus the current and highest-reached popularity and sets two sliders from them.
 * SetReward then picks rank or prize visuals from the index parity, loads the reward at that index
 * and sets its lock or claim state from the popularity manager. OnRewardButton claims that reward
 * through PlayfabManager. On success it credits coins or popularity currency, adds the reward to
 * the shared claimed list and refreshes the menu balance label.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GUI behaviour for a single progress slider on the player stats screen, filled from its reward index.
/// </summary>
public class PlayerProgressPieceGUI : MonoBehaviour {
    /// <summary>
    /// Shows the current popularity within this segment; m_maxReachedSlider shows the highest
    /// popularity reached, using the same rules.
    /// </summary>
    [SerializeField] private Slider m_progressSlider;
    [SerializeField] private Slider m_maxReachedSlider;
    [SerializeField] private Text milestoneLabel;

    [Header("Rewards")]
    [SerializeField] private GameObject rankPrefab;
    [SerializeField] private GameObject rewardPrefab;
    public enum PrizeState { Lock, Picked, Press, Unlock, Wait };

    [Header("Ranks & icons")]
    [SerializeField] private Transform unlockedRanks;
    [SerializeField] private Transform lockedRanks;
    [SerializeField] private Transform prizeIconContainer;

    [Header("Prizes")]
    [SerializeField] private Text rankPrizeLabel;
    [SerializeField] private Text rewardPrizeLabel;

    private int m_index;
    private uint m_rewardAmount;
    /// <summary>
    /// Set by Fill; PlayerStatsGUI scrolls to the first piece where this is true. A value equal to
    /// a shared bound makes it true on both neighbouring pieces.
    /// </summary>
    public bool isCurrent;

    /// <summary>
    /// Taken from whichever of rankPrefab or rewardPrefab SetRewardType activates, so it is only
    /// set once SetReward has run.
    /// </summary>
    private RewardBaseGUISate m_rewardState;
    private SSHProgressDataModels.SSHPopularityRangeReward m_reward;

    public void Fill(int rewardIndex, int pieceTopValue, int pieceBottomValue, int currentValue, int maxReachedValue)
    {
        m_index = rewardIndex;
        SetReward(pieceTopValue);

        // Width of the segment; a partial fill is the share of it already covered, e.g. bottom
        // 100, top 200 and value 150 give (150-100)/100 = 0.5.
        int MilestoneValues = pieceTopValue - pieceBottomValue;

        // The full case is tested first, so the partial branch only sees values below the top:
        // those from the bottom up, or any value when AllPiecesFullfilled holds for this top.
        if (IsFullFilledPiece(currentValue, pieceTopValue))
        {
            m_progressSlider.value = m_progressSlider.maxValue;

        }
        else if (IsCurrentPiece(currentValue, pieceTopValue, MilestoneValues))
        {
            m_progressSlider.value = (currentValue - pieceBottomValue) * 1f / MilestoneValues;
        }
        else
        {
            m_progressSlider.value = m_progressSlider.minValue;
        }



        if (IsFullFilledPiece(maxReachedValue, pieceTopValue))
        {
            m_maxReachedSlider.value = m_maxReachedSlider.maxValue;

        }
        else if (IsCurrentPiece(maxReachedValue, pieceTopValue, MilestoneValues))
        {
            m_maxReachedSlider.value = (maxReachedValue - pieceBottomValue) * 1f / MilestoneValues;
        }
        else
        {
            m_maxReachedSlider.value = m_maxReachedSlider.minValue;
        }


        milestoneLabel.text = pieceTopValue.ToString();

        // Only a segment holding the current value shows the slider handle, labelled with the
        // exact popularity.
        GameObject handle = m_progressSlider.handleRect.gameObject;
        handle.SetActive(IsCurrentPiece(currentValue, pieceTopValue, MilestoneValues));
        handle.GetComponentInChildren<Text>(true).text = currentValue.ToString();

        isCurrent = IsCurrentPiece(currentValue, pieceTopValue, MilestoneValues);
    }

    private void SetReward(int pieceTopValue)
    {
        // Odd indexes carry a rank reward and even indexes a prize; with the milestones
        // PlayerStatsGUI builds, odd pieces end at a range minimum and even ones at the midpoint
        // before it.
        bool rankType = m_index % 2 == 0 ? false : true;
        SetRewardType(rankType);

        // Two pieces share one number: indexes 2 and 3 both give 2, so piece 3 activates child 2
        // of the rank containers and piece 2 activates child 2 of the prize icons.
        int upperRank = m_index / 2 + 1;
        if (rankType)
        {
            lockedRanks.GetChild(upperRank).gameObject.SetActive(true);
            unlockedRanks.GetChild(upperRank).gameObject.SetActive(true);
        }
        else
        {
            prizeIconContainer.GetChild(upperRank).gameObject.SetActive(true);
        }

        // The reward list is indexed by piece index, so it needs an entry for every piece that is
        // filled.
        m_reward = Singleton<SSHPopularityMNG>.Instance.GetRangesRewards().Rewards[m_index];
        // Must follow SetRewardType, which sets m_rewardState, and the m_reward assignment, which
        // SetRewardButton also reads.
        SetRewardState(upperRank, pieceTopValue);
        SetRewardButton();
    }

    private void SetRewardButton()
    {
        InventoryAndCatalogMNG.SSHCatalogItem item = Singleton<InventoryAndCatalogMNG>.Instance.GetCatalogItem(m_reward.RewardId);
        // If the bundle holds both currencies, "PO" is read last and wins; with neither, the
        // amount keeps its earlier value, zero on a fresh piece.
        if (item.BundledVirtualCurrencies.ContainsKey("CO"))
        {
            m_rewardAmount = item.BundledVirtualCurrencies["CO"];
        }
        if (item.BundledVirtualCurrencies.ContainsKey("PO"))
        {
            m_rewardAmount = item.BundledVirtualCurrencies["PO"];
        }

        rewardPrizeLabel.text = "+" + m_rewardAmount;
        rankPrizeLabel.text = "+" + m_rewardAmount;
    }

    private void SetRewardState(int upperRank, int pieceTopValue)
    {
        // Unlocking depends on the highest popularity ever reached, not the current one, so
        // dropping back does not relock a reward.
        if (Singleton<SSHPopularityMNG>.Instance.MaxPopularityReached < pieceTopValue)
        {
            m_rewardState.SetState(PlayerProgressPieceGUI.PrizeState.Lock);
            return;
        }

        // ClaimedRewards is the shared list that OnRewardButton appends to after a successful
        // claim.
        if (Singleton<SSHPopularityMNG>.Instance.GetRangesRewards().ClaimedRewards.Contains(m_reward.RewardId))
        {
            m_rewardState.SetState(PlayerProgressPieceGUI.PrizeState.Picked);
        }
        else
        {
            m_rewardState.SetState(PlayerProgressPieceGUI.PrizeState.Unlock);
        }
    }

    private void SetRewardType(bool rankType)
    {
        rankPrefab.SetActive(rankType);
        rewardPrefab.SetActive(!rankType);

        if (rankType)
        {
            m_rewardState = rankPrefab.GetComponent<RewardBaseGUISate>();
        }
        else
        {
            m_rewardState = rewardPrefab.GetComponent<RewardBaseGUISate>();
        }
    }

    private static bool IsFullFilledPiece(int value, int milestone)
    {
        return value >= milestone;
    }

    private static bool IsCurrentPiece(int value, int milestone, int values)
    {
        return (value >= milestone - values && value <= milestone) || AllPiecesFullfilled(milestone);
    }

    /// <summary>
    /// True only while the player is in the last range and this top is at or above that range's
    /// minimum, so those pieces count as current whatever the value.
    /// </summary>
    private static bool AllPiecesFullfilled(int milestone)
    {
        var ranges = Singleton<SSHPopularityMNG>.Instance.GetRanges().Ranges;
        var lastRange = ranges.Last();

        return lastRange.MinPopularityRange <= milestone && Singleton<SSHPopularityMNG>.Instance.GetCurrentRangeIndex() == ranges.Count - 1;
    }

    public void OnRewardButton()
    {
        // Every button under this piece goes non-interactive before the request, so repeated
        // presses cannot send a second claim.
        foreach (var button in GetComponentsInChildren<Button>())
        {
            button.interactable = false;
        }

        if (Singleton<SSHPopularityMNG>.Instance.GetRangesRewards().ClaimedRewards.Contains(m_reward.RewardId))
        {
            return;
        }

        m_rewardState.ButtonPressed();

        PlayfabManager.Instance.ClaimPopularityRangeReward(m_reward.RewardId, delegate
        {
            // The local claimed list is updated here, so later SetRewardState and OnRewardButton
            // checks see the claim without refetching.
            Singleton<SSHPopularityMNG>.Instance.GetRangesRewards().ClaimedRewards.Add(m_reward.RewardId);
            m_rewardState.SetState(PrizeState.Picked);

            // The balance is read before AddCoins or AddPopularityCurrency runs, so old balance
            // plus the amount gives the new total for the label. Even indexes pay coins and odd
            // ones likes, matching the parity in SetReward.
            int parameter = m_index % 2 != 0 ? SSHProgressData.Instance.PopularityCurrency : SSHProgressData.Instance.Coins;
            Text label = m_index % 2 != 0 ? SSHMenu.Instance.GetCurrentPopularityCurrencyLabel() : SSHMenu.Instance.GetCurrentCoinLabel();
            if (m_index % 2 == 0)
            {
                SSHProgressData.Instance.AddCoins((int)m_rewardAmount, PlayfabManager.CoinsGainReason.LOCAL_TEST);
                DeltaDnaData.SaveRangeRewardParameters(m_reward.RewardId, Singleton<SSHPopularityMNG>.Instance.CurrentPopularity, "COIN", (int)m_rewardAmount);
                PopupLauncher.ShowScreenPrizePopUp(SSHMenu.Instance.MapUI.Popup02).Init(ScreenPrizeGUI.PrizeType.Coins, (int)m_rewardAmount);
            }
            else
            {
                SSHProgressData.Instance.AddPopularityCurrency((int)m_rewardAmount);
                DeltaDnaData.SaveRangeRewardParameters(m_reward.RewardId, Singleton<SSHPopularityMNG>.Instance.CurrentPopularity, "LIKE", (int)m_rewardAmount);
                PopupLauncher.ShowScreenPrizePopUp(SSHMenu.Instance.MapUI.Popup02).Init(ScreenPrizeGUI.PrizeType.Likes, (int)m_rewardAmount);
            }

            label.text = ((int)m_rewardAmount + parameter).ToString();

            Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.recompensa_rango);
            
        }, delegate
        {
            // On failure only a connection message is shown; the reward state and the claimed list
            // stay as they were.
            PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Popup01, Localization.Get("K_ConnectionLostCheckTitle"));
        });
    }
}
