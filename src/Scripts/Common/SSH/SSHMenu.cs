using System;
using System.Collections;
using System.Linq;
using Telvano.SoccerCORE;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The menu hub of the global scene: boots the game (login, title data, progress), shows the map, launches levels and takes the player back.
public class SSHMenu : MonoBehaviour
{
    // Map events queued during a match, shown in this order when the map comes back.
    public enum PostMatchEvent
    {
        LEVEL_STARS_LOCK,
        LEVEL_STARS,
        RANK_UP,
        TEAM_SELECTION,
        MAP_VIDEO_REWARD,
        GAME_END,
        ASSESSMENT,
        SEASON_REACHED,
        SEASON_LOCKED,
        SEASON_UNLOCK,
        MARK_MOVE,
        AUTOPOPUP
    }

    const string MAIN_NAVIGATION_CANVAS = "MainNavigationCanvas";
    const string MAP_CANVAS_PATH = "Pages/Tabs/Content/MapCanvas";
    const string POPUP_LAYER_PATH = "PopUpLayers/PopUp02";
    const string PRIVACY_POLICY_KEY = "PrivacyPolicyAccepted";

    static SSHMenu s_instance;

    public static SSHMenu Instance
    {
        get
        {
            if (s_instance == null)
                s_instance = FindObjectOfType<SSHMenu>();
            return s_instance;
        }
    }

    public MapUI MapUI { get; private set; }
    public HUDGUI HUD { get; set; }
    public PlayerRankingGUI PlayerRankingGUI { get; set; }

    LoadingGUI m_loadingGUI;
    Transform m_popupLayer;
    CharacterSelectionGUI m_characterSelectionGUI;
    Vector3 m_coinIconPosition;
    Vector3 m_popularityCurrencyIconPosition;
    Vector3 m_energyIconPosition;
    Vector3 m_starIconPosition;
    Text m_currentCoinLabel;
    Text m_currentPopularityCurrencyLabel;
    SSHProgressDataModels.SSHPopularityInitialInfo m_popularityPenalty;

    void Awake()
    {
        s_instance = this;
        Canvas canvas = GetComponent<Canvas>();
        m_loadingGUI = new LoadingGUI(canvas);
        m_popupLayer = canvas.transform.Find(POPUP_LAYER_PATH);
    }

    void Start()
    {
        SSHPopularityMNG.Instance.OnPopularityPenalty += OnPopularityPenalty;
        ShowLoading();
        PlayfabLogin();
        SSHSound.PlayIntroMusic();
    }

    #region Boot

    // Login, title data and version check, then the progress, the inventory and the popularity, then the menu.
    public void PlayfabLogin()
    {
        PlayfabManager.Instance.SSHeroLogin(updateNeeded =>
        {
            if (updateNeeded)
            {
                HideLoading();
                PopupLauncher.DownloadNewVersionPopup(m_popupLayer);
                return;
            }
            SSHeroCrashlytics.LogID(PlayfabManager.Instance.PlayfabId);
            SSHProgressData.Instance.CloudLoad(() =>
                InventoryAndCatalogMNG.Instance.FetchInventory(() =>
                    SSHPopularityMNG.Instance.FetchPopularityData(() => EnterMenu(true))));
        });
    }

    // After a lost connection only the session is restored, and the wallet synced.
    public void PlayfabLoginOnConnectionLost()
    {
        PlayfabManager.Instance.Login(SSHProgressData.Instance.ForceCurrencySync);
    }

    bool NeedsCharacterSelection
    {
        get { return string.IsNullOrEmpty(SSHProgressData.Instance.PlayerName) && SSHProgressData.Instance.LastClearedLevel >= TutorialConfiguration.Instance.CharacterSelectionAfterLevel; }
    }

    void EnterMenu(bool introMusic)
    {
        if (NeedsCharacterSelection)
        {
            SoccerCore.LoadCharacterSelection(() =>
            {
                m_characterSelectionGUI = new CharacterSelectionGUI(FindCanvas(SoccerCore.CharacterSelectionScene));
                m_characterSelectionGUI.Show();
                HideLoading();
            });
        }
        else if (MapUI == null)
        {
            StartCoroutine(LoadMap(introMusic));
        }
        else
        {
            ShowMap(introMusic);
        }
    }

    IEnumerator LoadMap(bool introMusic)
    {
        yield return SceneManager.LoadSceneAsync(SSHeroValues.MAP_SCENE_NAME, LoadSceneMode.Additive);
        Canvas navigation = FindCanvas(SSHeroValues.MAP_SCENE_NAME);
        MapUI = new MapUI(navigation.transform.Find(MAP_CANVAS_PATH).GetComponent<Canvas>(), navigation);
        if (PlayerPrefs.GetInt(PRIVACY_POLICY_KEY, 0) != 1)
            PopupLauncher.PrivacyPolicyPopup(MapUI.Popup01);
        ShowMap(introMusic);
        SSHSound.Subscribe();
    }

    void ShowMap(bool introMusic)
    {
        MapUI.Show(true, false, true);
        MapUI.PostMatch();
        SSHSound.PlayMapMusic(introMusic);
        ShowPopularityPopup();
    }

    // A popularity penalty the server reports is shown on the map (at once, or when the map first shows).
    void OnPopularityPenalty(SSHProgressDataModels.SSHPopularityInitialInfo info)
    {
        m_popularityPenalty = info;
        if (MapUI != null)
            ShowPopularityPopup();
    }

    // The penalty if there is one, else the likes that wait to be collected (unless their popup is open already).
    void ShowPopularityPopup()
    {
        SSHProgressDataModels.SSHCurrentPopularity reward = SSHPopularityMNG.Instance.CurrentPopularityReward;
        if (m_popularityPenalty != null)
            PopupLauncher.PopularityLostPopup(MapUI.Popup01).GetComponent<PopularityRangeLostGUI>().Show(m_popularityPenalty);
        else if (reward != null && reward.TotalCurrencyEarn > 0 && MapUI.Popup01.GetComponentInChildren<PopularityCurrencyCollectGUI>() == null)
            PopupLauncher.PopularityCollectPopup(MapUI.Popup01).GetComponent<PopularityCurrencyCollectGUI>().Show(reward);
        m_popularityPenalty = null;
    }

    static Canvas FindCanvas(string sceneName)
    {
        return SceneManager.GetSceneByName(sceneName).GetRootGameObjects()
            .Select(root => root.GetComponent<Canvas>())
            .First(canvas => canvas != null);
    }

    public void FinishCharacterSelection()
    {
        ShowLoading();
        SoccerCore.UnloadCharacterSelection(() =>
        {
            m_characterSelectionGUI = null;
            EnterMenu(false);
        });
    }

    public void GoToTitleScreen()
    {
        SSHFlow.Reset();
        SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
    }

    #endregion

    #region Map and levels

    public void GoToMap(bool updateInfo, bool dontHideLoading, bool focusLastUnlockedLevel)
    {
        MapUI.Show(updateInfo, dontHideLoading, focusLastUnlockedLevel);
    }

    public void GoToLaunchLevel(int level, Action closeAction)
    {
        MapUI.ShowLevelLaunchPopup(level, closeAction);
    }

    public void LaunchLevel(int level)
    {
        ShowLoading(0.0f, true);
        MapUI.Hide();
        SCEvents.Subscribe(SCEvents.SCEventTypes.LoadingFinished, HideLoading, true);
        LevelManager.Instance.LaunchLevel(level);
    }

    // Back from a match (time running again, even if it left from the pause): the match scenes go, then the map comes back with
    // its queued events, unless the level is relaunched.
    public void LoadMenu(bool relaunch, bool dontHideLoading)
    {
        Time.timeScale = 1f;
        ShowLoading();
        if (!relaunch)
            SCEvents.Subscribe(SCEvents.SCEventTypes.MatchLoadingFinished, () =>
            {
                if (NeedsCharacterSelection)
                {
                    EnterMenu(false);
                    return;
                }
                MapUI.Show(true, dontHideLoading);
                MapUI.PostMatch();
                SSHSound.PlayMapMusic(false);
            }, true);
        SoccerCore.Unload3DSimulation();
    }

    public void SetPostMatchEvent(PostMatchEvent postMatchEvent, int eventLevel = -1)
    {
        MapUI.SetPostMatchEvent(postMatchEvent, eventLevel);
    }

    public void NewStarEarned(int level, int star)
    {
        MapUI.NewStarEarned(level, star);
    }

    public void EnableMultiTouch(bool enable)
    {
        Input.multiTouchEnabled = enable;
    }

    #endregion

    #region Loading

    public void ShowLoading(float maxTime = 0.0f, bool ftue = false)
    {
        m_loadingGUI.Show(maxTime, ftue);
    }

    public void HideLoading()
    {
        m_loadingGUI.Hide();
    }

    public bool IsLoading()
    {
        return m_loadingGUI.IsLoading;
    }

    public void ShowSmallLoading(string message)
    {
        m_loadingGUI.ShowSmallLoading(message, m_popupLayer);
    }

    public void HideSmallLoading()
    {
        m_loadingGUI.HideSmallLoading();
    }

    #endregion

    #region HUD targets

    public Vector3 GetCoinIconPosition() { return m_coinIconPosition; }
    public void SetCoinIconPosition(Vector3 position) { m_coinIconPosition = position; }
    public Vector3 GetPopularityCurrencyIconPosition() { return m_popularityCurrencyIconPosition; }
    public void SetPopularityCurrencyIconPosition(Vector3 position) { m_popularityCurrencyIconPosition = position; }
    public Vector3 GetEnergyIconPosition() { return m_energyIconPosition; }
    public void SetEnergyIconPosition(Vector3 position) { m_energyIconPosition = position; }
    public Vector3 GetStarIconPosition() { return m_starIconPosition; }
    public void SetStarIconPosition(Vector3 position) { m_starIconPosition = position; }
    public Text GetCurrentCoinLabel() { return m_currentCoinLabel; }
    public void SetCurrentCoinLabel(Text label) { m_currentCoinLabel = label; }
    public Text GetCurrentPopularityCurrencyLabel() { return m_currentPopularityCurrencyLabel; }
    public void SetCurrentPopularityCurrencyLabel(Text label) { m_currentPopularityCurrencyLabel = label; }

    #endregion
}
