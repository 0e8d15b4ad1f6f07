using System;
using System.Collections.Generic;
using System.Linq;
using Telvano.CharacterCustomization;
using UnityEngine;

// The player's progress and wallet: save data and level stars by season (saved to PlayFab and kept on the device), currencies and stats from PlayFab.
public class SSHProgressData : Singleton<SSHProgressData>
{
    const string DEFAULT_PLAYER_TEAM = "PlayerTeam";
    const string APP_VOTED_KEY = "AppVoted";

    SSHProgressDataModels.SSHSaveData m_saveData = NewSaveData();
    Dictionary<int, SSHProgressDataModels.SSHSeason> m_seasons = new Dictionary<int, SSHProgressDataModels.SSHSeason>();

    #region Wallet

    public int Coins { get; private set; }
    public int PopularityCurrency { get; private set; }
    public int EnergyUnits { get; private set; }
    public bool CurrencyObtained { get; private set; }
    public bool JustPaid { get; set; }
    public int CoinsFromLastLevel { get; set; }

    public void SetCoins(int coins)
    {
        Coins = coins;
        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnCoinsUpdated);
    }

    public void AddCoins(int amount, PlayfabManager.CoinsGainReason reason, int season = -1)
    {
        SetCoins(Coins + amount);
        if (reason != PlayfabManager.CoinsGainReason.LOCAL_TEST)
            PlayfabManager.Instance.OnCoinsObtained(reason, season);
    }

    public void SpendCoins(int amount)
    {
        SetCoins(Coins - amount);
    }

    public void AddPopularityCurrency(int amount)
    {
        PopularityCurrency += amount;
        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnPopularityCurrencyUpdated);
    }

    public void SpendPopularity(int amount)
    {
        AddPopularityCurrency(-amount);
    }

    public void SetEnergy(int energy)
    {
        EnergyUnits = energy;
        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnEnergyUpdated);
    }

    public void IncreaseEnergy(PlayfabManager.EnergyGainReason reason, int amount, bool aboveMax, bool serverAlreadyKnows)
    {
        SetEnergy(aboveMax ? EnergyUnits + amount : Mathf.Min(EnergyUnits + amount, SSHeroValues.MAX_ENERGY_UNITS));
        if (!serverAlreadyKnows)
            PlayfabManager.Instance.OnEnergyObtained(reason);
    }

    public void DecreaseEnergy()
    {
        SetEnergy(Mathf.Max(EnergyUnits - 1, 0));
        PlayfabManager.Instance.ConsumeEnergy(() => { }, ForceCurrencySync);
    }

    public void Add24hUnlimitedEnergy()
    {
        Singleton<EnergyRecovery>.Instance.Add24hToUnlimitedEnergy();
        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnEnergyUpdated);
    }

    // The server's balances replace the local ones.
    public void ForceCurrencySync()
    {
        SyncCurrencies(null);
    }

    void SyncCurrencies(Action onSynced)
    {
        PlayfabManager.Instance.GetVirtualCurrency(currencies =>
        {
            CurrencyObtained = true;
            SetCoins(currencies.Coins.Value);
            PopularityCurrency = currencies.PopularityVC.Value;
            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnPopularityCurrencyUpdated);
            SetEnergy(currencies.Energy.Value);
            if (onSynced != null)
                onSynced();
        });
    }

    #endregion

    #region Player

    public string PlayerName { get { return m_saveData.PlayerName; } }
    public AgentStyleAndColor PlayerLook { get; set; }
    public CustomizationOutFit PlayerOutfit { get; set; }
    public int EnergyTutorialShown { get { return m_saveData.EnergyTutorialShown; } }
    public List<int> MapVideoRewardsUnlocked { get { return m_saveData.MapVideoRewardsUnlocked; } }
    public List<int> MapVideoRewardsViewed { get { return m_saveData.MapVideoRewardsViewed; } }
    public int PlayerTotalGoals { get; private set; }
    public int PlayerTotalTrainings { get; private set; }
    public int PlayerTotalLikes { get; private set; }
    public int PlayerTotalItems { get; private set; }

    public void SetPlayerCharacter(int character)
    {
        m_saveData.Character = character;
    }

    public void SetPlayerNation(string nation)
    {
        m_saveData.Nation = nation;
    }

    // End of the first run: name, starting personalization of the chosen character, all saved.
    public void SetInitialPlayfabData(string playerName)
    {
        m_saveData.PlayerName = playerName;
        PlayfabManager.Instance.UpdateDisplayName(playerName);
        PlayerLook = null;
        InitCharacterLookAndOutfit(true);
        PlayfabManager.Instance.SaveAgentStyleAndColor(PlayerLook);
        PlayfabManager.Instance.SetInitialPersonalization(m_saveData.Character, () => { });
        PlayfabSaveData();
    }

    // Gives the player the default look of their character while they have none.
    public void InitCharacterLookAndOutfit(bool defaultLookIfNone)
    {
        if (PlayerLook == null && defaultLookIfNone)
            PlayerLook = CharacterCustomization.Instance.DefaultLooks[m_saveData.Character];
    }

    public void MarkEnergyTutorialShown()
    {
        m_saveData.EnergyTutorialShown = 1;
        PlayfabSaveData();
    }

    public void CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks landmark)
    {
        int step = (int)landmark + 1;
        if (step <= m_saveData.FtueLandmark)
            return;
        m_saveData.FtueLandmark = step;
        Debug.Log("[FTUE] " + landmark);
    }

    public void SetVideoRewardAsUnlocked(int level)
    {
        if (!MapVideoRewardsUnlocked.Contains(level))
            MapVideoRewardsUnlocked.Add(level);
        PlayfabSaveData();
    }

    public void SetVideoRewardAsViewed(int level)
    {
        if (!MapVideoRewardsViewed.Contains(level))
            MapVideoRewardsViewed.Add(level);
        MapVideoRewardsUnlocked.Remove(level);
        PlayfabSaveData();
    }

    public void SetAppVoted()
    {
        PlayerPrefs.SetInt(APP_VOTED_KEY, 1);
        PlayerPrefs.Save();
    }

    // The rating popup comes on reaching level ShowAssesmentPopUpLevel, then every ShowAgainIfNoVoteLevel levels until the player votes.
    public bool CheckIfAssesmentLevel(int clearedLevel)
    {
        int reached = clearedLevel + 1;
        if (PlayerPrefs.GetInt(APP_VOTED_KEY, 0) == 1 || reached < SSHeroValues.ShowAssesmentPopUpLevel)
            return false;
        return (reached - SSHeroValues.ShowAssesmentPopUpLevel) % SSHeroValues.ShowAgainIfNoVoteLevel == 0;
    }

    #endregion

    #region Teams

    public void AddPlayerTeam(string team)
    {
        m_saveData.Teams.Add(team);
    }

    public string GetLastPlayerTeam()
    {
        return m_saveData.Teams.Count > 0 ? m_saveData.Teams[m_saveData.Teams.Count - 1] : DEFAULT_PLAYER_TEAM;
    }

    public List<string> GetPlayerTeams()
    {
        return m_saveData.Teams;
    }

    public int GetPlayerTeamsAmount()
    {
        return m_saveData.Teams.Count;
    }

    // The team chosen at the last team selection before that level.
    public string GetPlayerTeam(int level)
    {
        int selections = TutorialConfiguration.Instance.TeamsSelection.Count(selection => selection.EventLevel < level);
        int index = Mathf.Min(selections, m_saveData.Teams.Count) - 1;
        return index >= 0 ? m_saveData.Teams[index] : DEFAULT_PLAYER_TEAM;
    }

    #endregion

    #region Levels, stars and seasons

    public int MaxLevel
    {
        get { return SSHeroValues.LEVELS_PER_SEASON * AssetReferences.Instance.Seasons.Count - 1; }
    }

    // Global index of the highest cleared level, -1 before the first.
    public int LastClearedLevel
    {
        get
        {
            int last = -1;
            foreach (SSHProgressDataModels.SSHSeason season in m_seasons.Values)
                foreach (KeyValuePair<int, bool> cleared in season.Cleared)
                    if (cleared.Value)
                        last = Mathf.Max(last, season.Season * SSHeroValues.LEVELS_PER_SEASON + cleared.Key);
            return last;
        }
    }

    public int GetSeason(int level)
    {
        return level / SSHeroValues.LEVELS_PER_SEASON;
    }

    public int GetSeasonLevel(int level)
    {
        return level % SSHeroValues.LEVELS_PER_SEASON;
    }

    public bool IsLevelCleared(int level)
    {
        bool cleared;
        return level >= 0 && Season(GetSeason(level)).Cleared.TryGetValue(GetSeasonLevel(level), out cleared) && cleared;
    }

    public bool IsLevelUnlocked(int level)
    {
        return level >= 0 && level <= MaxLevel && IsLevelSeasonUnlocked(level) && (level == 0 || IsLevelCleared(level - 1));
    }

    public int GetLastUnlockedLevel()
    {
        int next = LastClearedLevel + 1;
        return IsLevelUnlocked(next) ? next : Mathf.Max(next - 1, 0);
    }

    public void SetLevelCleared(int level)
    {
        bool firstTime = !IsLevelCleared(level);
        Season(GetSeason(level)).Cleared[GetSeasonLevel(level)] = true;
        UploadSeason(GetSeason(level));
        if (firstTime)
            SSHFlow.LevelCleared(level);
    }

    public bool IsLevelChallengeCompleted(int level, int challenge = 0)
    {
        bool[] stars;
        return level >= 0 && Season(GetSeason(level)).LevelStars.TryGetValue(GetSeasonLevel(level), out stars) && stars[challenge];
    }

    public void SetLevelChallengeCompleted(int level, int challenge)
    {
        Stars(level)[challenge] = true;
        UploadSeason(GetSeason(level));
        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnStarsUpdated);
    }

    public void DebugForceSetLevelStars(int level, int stars)
    {
        bool[] levelStars = Stars(level);
        for (int i = 0; i < levelStars.Length; i++)
            levelStars[i] = i < stars;
        UploadSeason(GetSeason(level));
        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnStarsUpdated);
    }

    public int GetSeasonStars(int season)
    {
        return Season(season).LevelStars.Values.Sum(stars => stars.Count(star => star));
    }

    public int GetTotalStars()
    {
        return m_seasons.Keys.Sum(GetSeasonStars);
    }

    public bool IsSeasonUnlocked(int season)
    {
        return season == 0 || m_saveData.Unlock.Contains(season);
    }

    public void SetSeasonUnlocked(int season)
    {
        if (!m_saveData.Unlock.Contains(season))
            m_saveData.Unlock.Add(season);
    }

    public bool IsLevelSeasonUnlocked(int level)
    {
        return IsSeasonUnlocked(GetSeason(level));
    }

    public int GetLastUnlockedSeason()
    {
        return m_saveData.Unlock.Count > 0 ? Mathf.Max(0, m_saveData.Unlock.Max()) : 0;
    }

    SSHProgressDataModels.SSHSeason Season(int season)
    {
        SSHProgressDataModels.SSHSeason data;
        if (!m_seasons.TryGetValue(season, out data))
            m_seasons[season] = data = new SSHProgressDataModels.SSHSeason(season);
        return data;
    }

    bool[] Stars(int level)
    {
        Dictionary<int, bool[]> seasonStars = Season(GetSeason(level)).LevelStars;
        bool[] stars;
        if (!seasonStars.TryGetValue(GetSeasonLevel(level), out stars))
            seasonStars[GetSeasonLevel(level)] = stars = new bool[3];
        return stars;
    }

    #endregion

    #region Save

    // The last save is also kept on the device, so the progress stays when the server has no save to give.
    const string LOCAL_SAVE_KEY = "SSHSaveData";
    const string LOCAL_SEASONS_KEY = "SSHSeasons";

    static SSHProgressDataModels.SSHSaveData NewSaveData()
    {
        return new SSHProgressDataModels.SSHSaveData
        {
            Unlock = new List<int>(),
            Teams = new List<string>(),
            MapVideoRewardsUnlocked = new List<int>(),
            MapVideoRewardsViewed = new List<int>()
        };
    }

    void Awake()
    {
        string save = PlayerPrefs.GetString(LOCAL_SAVE_KEY, "");
        if (save.Length > 0)
            SetSaveData(JsonUtility.FromJson<SSHProgressDataModels.SSHSaveData>(save));
        string seasons = PlayerPrefs.GetString(LOCAL_SEASONS_KEY, "");
        if (seasons.Length > 0)
            foreach (SSHProgressDataModels.SSHRawSeason raw in JsonUtility.FromJson<SSHProgressDataModels.SSHRawSeasons>(seasons).RawSeasons)
                m_seasons[raw.Season] = new SSHProgressDataModels.SSHSeason(raw);
        Options.SetOptions(m_saveData.Options);
    }

    // Loads the server's save (when it has one), then the wallet, the stats and the look.
    public void CloudLoad(Action onLoaded = null)
    {
        Action<SSHProgressDataModels.SSHSaveData> onSave = data =>
        {
            if (data != null && !string.IsNullOrEmpty(data.SaveVersion))
            {
                SetSaveData(data);
                Options.SetOptions(m_saveData.Options);
            }
            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnStarsUpdated);
            SyncCurrencies(() => LoadStatsAndLook(onLoaded));
        };
        PlayfabManager.Instance.GetGameState(NewSaveData(), onSave, onSave);
    }

    void LoadStatsAndLook(Action onLoaded)
    {
        PlayfabManager.Instance.GetMyStats(stats =>
        {
            if (stats != null)
            {
                PlayerTotalGoals = stats.Goals;
                PlayerTotalTrainings = stats.TotalTrainings;
                PlayerTotalLikes = stats.CurrencySpent;
                PlayerTotalItems = stats.TotalBoughtItems;
            }
            PlayfabManager.Instance.GetAgentStyleAndColor(look =>
            {
                PlayerLook = look;
                PlayfabManager.Instance.GetCustomizationOufit(outfit =>
                {
                    PlayerOutfit = outfit;
                    SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnDataLoaded);
                    if (onLoaded != null)
                        onLoaded();
                });
            });
        });
    }

    void SetSaveData(SSHProgressDataModels.SSHSaveData data)
    {
        SSHProgressDataModels.SSHSaveData empty = NewSaveData();
        m_saveData = data;
        m_saveData.Unlock = m_saveData.Unlock ?? empty.Unlock;
        m_saveData.Teams = m_saveData.Teams ?? empty.Teams;
        m_saveData.MapVideoRewardsUnlocked = m_saveData.MapVideoRewardsUnlocked ?? empty.MapVideoRewardsUnlocked;
        m_saveData.MapVideoRewardsViewed = m_saveData.MapVideoRewardsViewed ?? empty.MapVideoRewardsViewed;
    }

    public void PlayfabSaveData()
    {
        m_saveData.Options = Options.GetOptions();
        m_saveData.SaveVersion = Application.version;
        PlayerPrefs.SetString(LOCAL_SAVE_KEY, JsonUtility.ToJson(m_saveData));
        PlayerPrefs.Save();
        PlayfabManager.Instance.SetGameState(m_saveData, GetLastUnlockedLevel(), null);
    }

    void UploadSeason(int season)
    {
        var seasons = new SSHProgressDataModels.SSHRawSeasons { RawSeasons = m_seasons.Values.Select(data => new SSHProgressDataModels.SSHRawSeason(data)).ToList() };
        seasons.TotalStars = GetTotalStars();
        seasons.LastClearedLevel = LastClearedLevel;
        PlayerPrefs.SetString(LOCAL_SEASONS_KEY, JsonUtility.ToJson(seasons));
        PlayerPrefs.Save();
        PlayfabManager.Instance.UpdateSeason(new SSHProgressDataModels.SSHRawSeason(Season(season)), null, null);
    }

    #endregion
}
