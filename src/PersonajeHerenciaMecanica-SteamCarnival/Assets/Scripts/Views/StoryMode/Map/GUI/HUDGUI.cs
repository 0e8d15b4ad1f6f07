/*
 * Keeps the map HUD in step with player progress. Coins, popularity currency and stars update on
 * events. The popularity bar, avatar frame, rank badge and name update on popularity changes and
 * on enable. Awake caches every child by hierarchy path and registers this as SSHMenu's HUD, so
 * the paths must match the prefab. Other code triggers the pulse tweens and toggles the floating
 * section by screen index.
 */
using UnityEngine;
using UnityEngine.UI;
using Telvano.RTween;

public class HUDGUI : MonoBehaviour
{
    private GameObject m_totalStars;
    private GameObject m_coins;
    private GameObject m_popularityCurrency;
    private GameObject m_energy;
    private Text m_totalStarsText;
    private Text m_coinsText;
    private Text m_popularityCurrencyText;
    private Slider m_popularitySlider;
    private Text m_fillLabel;
    private GameObject m_currencyBar;
    private GameObject m_floatingHUD;
    private Image m_avatarFrame;
    private GameObject m_avatarRange;
    private GameObject m_settingsButton;
    private Text m_playerNameLabel;
    private GameObject m_rewardPending;
    private RTweenUIScale m_coinsTweener;
    private RTweenUIScale m_starsTweener;
    private RTweenUIScale m_popularityTweener;
    private RTweenUIScale m_energyTweener;

    void Awake()
    {
        SetReferences();
        SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnCoinsUpdated, this);
        SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnPopularityCurrencyUpdated, this);
        SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnStarsUpdated, this);
        // Initial values are written only once currency has been obtained; until then the texts
        // keep their prefab values until the first update event.
        if (SSHProgressData.Instance.CurrencyObtained)
        {
            OnCoinsUpdated();
            OnPopularityCurrencyUpdated();
            OnStarsUpdated();
        }
        SSHPopularityMNG.Instance.OnPopularityUpdated += OnPopularityUpdated;
    }

    /// <summary>
    /// Awake has already cached the references by this point, so the reward dot and popularity bar
    /// can be refreshed on every enable.
    /// </summary>
    private void OnEnable()
    {
        CheckRewardNotification();
        OnPopularityUpdated();
    }

    private void SetReferences()
    {
        m_totalStars = transform.Find("CurrencyBar/CurrenciesLayout/TotalStars").gameObject;
        m_coins = transform.Find("CurrencyBar/CurrenciesLayout/Coins").gameObject;
        m_popularityCurrency = transform.Find("CurrencyBar/CurrenciesLayout/PopularityCurrency").gameObject;
        m_energy = transform.Find("Floating/Energy").gameObject;

        m_totalStarsText = m_totalStars.transform.GetComponentInChildren<Text>();
        m_coinsText = m_coins.transform.GetComponentInChildren<Text>();
        m_popularityCurrencyText = m_popularityCurrency.transform.GetComponentInChildren<Text>();

        m_popularitySlider = transform.Find("Floating/Player/Bar/ProgressBar").GetComponent<Slider>();
        m_fillLabel = transform.Find("Floating/Player/Bar/ProgressBar/Progress/Label").GetComponent<Text>();
        m_currencyBar = transform.Find("CurrencyBar").gameObject;
        m_floatingHUD = transform.Find("Floating").gameObject;
        m_avatarRange = transform.Find("Floating/Player/PlayerAvatar/Range").gameObject;
        m_avatarFrame = transform.Find("Floating/Player/PlayerAvatar/Frame").GetComponent<Image>();
        m_playerNameLabel = transform.Find("Floating/Player/Bar/Name").GetComponent<Text>();
        m_settingsButton = transform.Find("CurrencyBar/ButtonSettings").gameObject;
        m_rewardPending = transform.Find("Floating/Player/PlayerAvatar/RewardNotification").gameObject;
        m_coinsTweener = m_coins.transform.GetComponentInChildren<RTweenUIScale>();
        m_starsTweener = m_totalStars.transform.GetComponentInChildren<RTweenUIScale>();
        m_popularityTweener = m_popularityCurrency.transform.GetComponentInChildren<RTweenUIScale>();
        m_energyTweener = m_energy.transform.GetComponentInChildren<RTweenUIScale>();

        SSHMenu.Instance.HUD = this;
    }

    public void PlayStarsTween()
    {
        // A pulse starts only when none is running and the object is active; calls made during a
        // pulse are ignored.
        if (!m_starsTweener.isPlaying && m_starsTweener.gameObject.activeInHierarchy)
        {
            m_starsTweener.Play(false);
        }
    }

    public void PlayCoinsTween()
    {
        if (!m_coinsTweener.isPlaying && m_coinsTweener.gameObject.activeInHierarchy)
        {
            m_coinsTweener.Play(false);
        }
    }

    public void PlayLikesTween()
    {
        if (!m_popularityTweener.isPlaying && m_popularityTweener.gameObject.activeInHierarchy)
        {
            m_popularityTweener.Play(false);
        }
    }

    public void PlayEnergyTween()
    {
        if (!m_energyTweener.isPlaying && m_energyTweener.gameObject.activeInHierarchy)
        {
            m_energyTweener.Play(false);
        }
    }

    void OnCoinsUpdated()
    {
        m_coinsText.text = SSHProgressData.Instance.Coins.ToString();
    }

    void OnPopularityCurrencyUpdated()
    {
        m_popularityCurrencyText.text = SSHProgressData.Instance.PopularityCurrency.ToString();
    }
    
    void OnStarsUpdated()
    {
        m_totalStarsText.text = SSHProgressData.Instance.GetTotalStars().ToString();
    }

    public void HideSettings()
    {
        m_settingsButton.SetActive(false);
    }

    public void ShowSettings()
    {
        m_settingsButton.SetActive(true);
    }

    void OnPopularityUpdated()
    {
        var ranges = SSHPopularityMNG.Instance.GetCurrentAndNextRanges();
        var currentRange = ranges[0];
        var nextRange = ranges[1];
        if (nextRange != null)
        {
            // The numerator is cast to float to avoid integer division. For example, a current
            // minimum of 100, a next minimum of 300 and popularity 150 give 50 / 200 = 0.25,
            // labelled "150/300".
            m_popularitySlider.value = (float) (SSHPopularityMNG.Instance.CurrentPopularity - currentRange.MinPopularityRange) / 
                                       (nextRange.MinPopularityRange - currentRange.MinPopularityRange);
            m_fillLabel.text = string.Format("{0}/{1}", SSHPopularityMNG.Instance.CurrentPopularity, nextRange.MinPopularityRange);
        }
        else
        {
            // A null next range means the top range has been reached: the bar is full and the
            // label shows ∞ as the target.
            m_popularitySlider.value = 1;
            m_fillLabel.text = string.Format("{0}/{1}", SSHPopularityMNG.Instance.CurrentPopularity, "∞");
        }
        SetAvatarRange();
        SetPlayerName();
    }

    public void OnAvatarButton()
    {
        var profileGUI = PopupLauncher.PlayerProfilePopup(SSHMenu.Instance.MapUI.Popup01);
        // The reward dot is rechecked when the profile popup closes, since rewards may be claimed
        // there.
        profileGUI.GetComponent<PlayerStatsGUI>().OnClosed += CheckRewardNotification;
    }

    void SetAvatarRange()
    {
        var currentRange = SSHPopularityMNG.Instance.GetCurrentRangeIndex();
        // The frame sprite and rank prefab are both indexed by the current range, so both arrays
        // need an entry for every range.
        m_avatarFrame.sprite = AssetReferences.Instance.avatarFrames[currentRange];
        if (m_avatarRange.transform.childCount > 0)
        {
            // Only the first child is removed before the new badge is added.
            Destroy(m_avatarRange.transform.GetChild(0).gameObject);
        }
        Instantiate(AssetReferences.Instance.avatarRanges[currentRange], m_avatarRange.transform);
    }

    void SetPlayerName()
    {
        string playerName = SSHProgressData.Instance.PlayerName;
        // Names over 13 characters are cut to 11 plus "..."; a 14-character name becomes 14
        // characters, ending in the dots.
        if (playerName != null && playerName.Length > 13)
        {
            playerName = playerName.Remove(11) + "...";
        }
        // A null name shows "Noname".
        m_playerNameLabel.text = playerName ?? "Noname";
    }

    //Hack para hacer que el HUD solo sea visible en la pantalla del mapa
    public void CheckIfHideHUD(int i)
    {
        // This only hides: any index other than 1 turns the floating HUD off, and index 1 leaves
        // it as it is.
        if (i != 1)
        {
            m_floatingHUD.SetActive(false);
        }
    }
    
    public void CheckIfShowHUD(int i)
    { 
        // Index 1 shows the floating HUD and sets the analytics screen to Map; any other index
        // hides it.
        m_floatingHUD.SetActive(i == 1);
        
        if(i == 1)
            DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Map);
    }

    void CheckRewardNotification()
    {
        // The reward-pending dot simply reflects IsRewardPending each time this runs.
        m_rewardPending.SetActive(SSHPopularityMNG.Instance.IsRewardPending());
    }

    public void OnRankingButton()
    {
        PopupLauncher.RankingPopup(SSHMenu.Instance.MapUI.Popup02).GetComponent<PlayerRankingGUI>();
    }
}
