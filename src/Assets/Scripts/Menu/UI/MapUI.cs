/*
 * Drives the level map screen of the menu. It resolves HUD, popup-layer and scroll-view objects
 * from two canvases and keeps a sliding window of at most three instantiated season prefabs around
 * the player's progress, loading or dropping seasons as the scroll view nears its top or bottom.
 * Show refreshes level buttons, currency labels and flow-gated HUD parts, snaps the map to a
 * level, and plays star and coin fly effects. After a match, callers queue events with
 * SetPostMatchEvent and call PostMatch, which handles one event at a time; each handler calls
 * PostMatch again when its popup, tween or animation ends, while LockUI blocks input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MEC;
using Telvano.Debugging;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Telvano.RTween;
using Firebase.Crashlytics;
using UnityEngine.SceneManagement;

/// <summary>
/// The class has no base type, so it gets no Unity lifecycle calls: the canvases are passed in
/// already built, and every coroutine is started through Timing.StartUpdateCoroutine.
/// </summary>
public class MapUI
{
    //Referencias
    private Canvas m_mapCanvas;
    private Canvas m_mainNavigationCanvas;

    /// <summary>
    /// The scroll view's ScrollRect reports normalized positions to OnMapScroll, and SnapTo reads
    /// its viewport height.
    /// </summary>
    private Transform m_mapScrollView;
    /// <summary>
    /// Season prefabs are instantiated as children of this content, and SnapTo and SnapToTween move
    /// its anchoredPosition.y to scroll the map.
    /// </summary>
    private Transform m_mapScrollViewContent;

	//PopupLayers Referencias
	public Transform Bubble01 { get; private set; }
	/// <summary>
	/// Popup01 hosts most post-match and settings popups, Popup02 hosts the assessment, season
	/// message and lock overlay, and Bubble01 hosts the level-launch popup.
	/// </summary>
	public Transform Popup01 { get; private set; }
	public Transform Bubble02 { get; private set; }
    public Transform ScreenComplete { get; private set; }
	public Transform Popup02 { get; private set; }
    public Transform Bubble03 { get; private set; }

    //UI
    private Transform m_UI;
    /// <summary>
    /// The fog object is created on the first BefogTopSeason call and then reparented onto
    /// whichever season is highest each time that method runs.
    /// </summary>
    private Transform m_mapClouds;
    /// <summary>
    /// After each LoadSeason call, one season at the far end is destroyed once the list exceeds
    /// this count, so at most three season prefabs remain.
    /// </summary>
    private const int MAX_LOADED_SEASONS = 3;


    //HUD
    private Text m_starsAmount;
    private Text m_coinsText;
    private Text m_popularityCurrencyText;
    private Button m_energyButton;
    private Button m_coinsButton;
    private Button m_likesButton;
    private EnergyBarGUI m_energyBarGUI;
    private Button m_settingsButton;

    //Configuración
    private Button m_optionsButton;
    private Button m_exitButton;
    /// <summary>
    /// Keeps ShowSettingsButtons from creating a second pair of options and exit buttons while
    /// CloseSettingsOnTap is still pending.
    /// </summary>
    private bool m_settingsShown;

    //Stars
    private List<int[]> m_newStars;
    /// <summary>
    /// Plays on the TotalStars HUD entry; the star count text is a child of that entry.
    /// </summary>
    private Animator m_starAnimator;

    //Facebook Rewards
    private bool m_facebookReward;

    //Cosas necesarias para ir a shop y mostrar ui aquí
    private HorizontalScrollSnap m_mainNavigationScroll;
    private ShopGUI m_shopGui;

	/// <summary>
	/// The first LockUI(true) creates this popup. Later calls only toggle its active state.
	/// </summary>
	private GameObject m_LockUIPopUp;

    //Queue de PostMatchEvents
    private Queue<SSHMenu.PostMatchEvent> m_postMatchEvents = new Queue<SSHMenu.PostMatchEvent>();
    /// <summary>
    /// Holds the level stored with a MAP_VIDEO_REWARD event. PostMatch resets it to -1 after
    /// showing the button.
    /// </summary>
    private int m_mapVideoRewardUnlocked = -1;
    /// <summary>
    /// Stays -1 unless a TEAM_SELECTION event was queued. While it is set, CheckTeamSelection
    /// returns at once, so Show and PostMatch do not both launch the popup.
    /// </summary>
    private int m_teamSelectionLevel = -1;

    /// <summary>
    /// Holds the last cleared level for which AutoOpenPopUp already opened the next level's popup,
    /// so a second AUTOPOPUP at the same progress does nothing.
    /// </summary>
    private int m_CurrentLevelPopUp = -1;

    //Tweeners
    private RTweenUIPosition m_MapTweener;

    //temporders
    private bool m_PopupSeasonShown;


    /// <summary>
    /// Marks how far Init got before an exception: 0 after the energy button, 1 after coins, 2
    /// after likes. It is included in the crash log.
    /// </summary>
    private int debugNullFlag = -1;

    /// <summary>
    /// GetReferences must run before Init, because Init searches under m_UI and LoadSeasons
    /// instantiates into m_mapScrollViewContent.
    /// </summary>
    public MapUI(Canvas map,Canvas mainNavigation)
    {
        GetReferences(map,mainNavigation);
        Init();
    }

    public Canvas MainNavigationCanvas
    {
        get
        {
            return m_mainNavigationCanvas;
        }
    }
    public Canvas GetCanvas()
    {
        return m_mapCanvas;
    }


    /// <summary>
    /// Every path is a fixed hierarchy name. When an object is missing, Find returns null and the
    /// next dereference throws, which is caught below, and every field after that point stays null.
    /// </summary>
    private void GetReferences(Canvas map,Canvas mainNavigation)
    {
        try
        {
            m_mapCanvas = map;
            m_mainNavigationCanvas = mainNavigation;

            m_mapScrollView = map.transform.Find("MapScrollView");
            m_mapScrollViewContent = m_mapScrollView.Find("Viewport/Content");
            m_MapTweener = m_mapScrollViewContent.GetComponent<RTweenUIPosition>();

            m_UI = mainNavigation.transform.Find("HUD");

            Bubble01 = mainNavigation.transform.Find("PopUpLayers/Bubble01");
            Popup01 = mainNavigation.transform.Find("PopUpLayers/PopUp01");
            Bubble02 = mainNavigation.transform.Find("PopUpLayers/Bubble02");
            ScreenComplete = mainNavigation.transform.Find("PopUpLayers/ScreenComplete");
            Popup02 = mainNavigation.transform.Find("PopUpLayers/PopUp02");
            Bubble03 = mainNavigation.transform.Find("PopUpLayers/Bubble03");

            m_starsAmount = m_UI.Find("CurrencyBar/CurrenciesLayout/TotalStars/Base/Text").GetComponent<Text>();
            m_coinsText = m_UI.Find("CurrencyBar/CurrenciesLayout/Coins/Base/Text").GetComponent<Text>();
            m_popularityCurrencyText = m_UI.Find("CurrencyBar/CurrenciesLayout/PopularityCurrency/Base/Text").GetComponent<Text>();
            m_energyBarGUI = m_UI.Find("Floating/Energy").GetComponent<EnergyBarGUI>();
            m_starAnimator = m_UI.Find("CurrencyBar/CurrenciesLayout/TotalStars").GetComponent<Animator>();

            m_mainNavigationScroll = mainNavigation.transform.Find("Pages/Tabs").GetComponent<HorizontalScrollSnap>();
            m_shopGui = mainNavigation.transform.Find("Pages/Tabs/Content/ShopCanvas/ShopScreen/ShopContainer").GetComponent<ShopGUI>();


            // ScrollRect.onValueChanged passes the normalized scroll position, which is what
            // drives season loading in OnMapScroll.
            m_mapScrollView.GetComponent<ScrollRect>().onValueChanged.AddListener(OnMapScroll);
        }
        catch (NullReferenceException exception)
        {
            // The log includes every reference, so a null one shows which lookup failed.
            SSHeroCrashlytics.Log(exception, "[Excepcion en MapUI GetRferences]: \n\n[STATUS]: \n", 
                m_mapCanvas,
                m_mainNavigationCanvas,
                m_mapScrollView,
                m_UI,
                m_starsAmount,
                m_coinsText,
				m_popularityCurrencyText,
				m_energyBarGUI,
                m_starAnimator,
                m_mainNavigationScroll,
                m_shopGui,
                m_mapScrollView,
                SceneManager.GetActiveScene().name
            );
        }
    }

    private void Init()
    {
        LoadSeasons();

		// The stored value comes from bool.ToString in UnlockSeasonEvent ("True" or "False"),
		// which bool.Parse accepts. The default "false" applies on first run.
		m_PopupSeasonShown = bool.Parse(PlayerPrefs.GetString("PopupSeasonShown", "false"));

		try
		{
			//Energía
			m_energyButton = m_UI.Find("Floating/Energy").GetComponent<Button>();
			// RemoveAllListeners drops runtime listeners added earlier, so building a new MapUI
			// over the same HUD does not stack click handlers.
			m_energyButton.onClick.RemoveAllListeners();
			m_energyButton.onClick.AddListener(() =>
			{
				SSHSound.Button();

				DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.EnergyShop);

				// Every shop entry point here (energy, coins, likes) uses navigation screen index
				// 2 and then selects a product tab on the shop.
				m_mainNavigationScroll.GoToScreen(2);
				m_shopGui.GoToTab(ShopContent.ShopProduct.ProductType.ENERGY);
			});

            debugNullFlag = 0;

			//Coins
			m_coinsButton = m_UI.Find("CurrencyBar/CurrenciesLayout/Coins").GetComponent<Button>();
			m_coinsButton.onClick.RemoveAllListeners();
			m_coinsButton.onClick.AddListener(() =>
			{
				SSHSound.Button();

				DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.CoinsShop);

				m_mainNavigationScroll.GoToScreen(2);
				m_shopGui.GoToTab(ShopContent.ShopProduct.ProductType.COIN);
			});

            debugNullFlag = 1;

            //Likes
            m_likesButton = m_UI.Find("CurrencyBar/CurrenciesLayout/PopularityCurrency").GetComponent<Button>();
			m_likesButton.onClick.RemoveAllListeners();
            m_likesButton.onClick.AddListener(() =>
            {
                GoToShopLikes();
            });

            debugNullFlag = 2;

			//Settings
			m_settingsButton = m_UI.Find("CurrencyBar/ButtonSettings/ButtonOptions").GetComponent<Button>();
			m_settingsButton.onClick.RemoveAllListeners();
			m_settingsButton.onClick.AddListener(() =>
			{
				SSHSound.Button();

				ShowSettingsButtons();
			});
            
            //Stars
            m_newStars = new List<int[]>();
		}
		catch (NullReferenceException exception)
		{
			SSHeroCrashlytics.Log(exception, "[Excepcion en MapUI Init]: \n\n[STATUS]: \n",
				m_energyButton,
				m_mainNavigationScroll,
				m_shopGui,
				m_coinsButton,
				m_UI,
				m_likesButton,
				m_settingsButton,
                debugNullFlag,
                SceneManager.GetActiveScene().name
            );
		}
    }

    /// <summary>
    /// Destroys all loaded seasons, then instantiates the season of the last cleared level plus one
    /// neighbour on each side. The loop bounds are clamped to [0, totalSeasons-1]. For example,
    /// season 4 of 10 loads 3, 4 and 5; season 0 loads 0 and 1; season 9 loads 8 and 9.
    /// </summary>
    private void LoadSeasons()
    {
        // The loop iterates over a ToArray copy, because removing from the list being enumerated
        // would throw InvalidOperationException.
        foreach (SeasonGUI season in m_loadedSeasons.ToArray())
        {
            m_loadedSeasons.Remove(season);
            UnityEngine.Object.Destroy(season.gameObject);
        }
        
        m_loadedSeasons = new List<SeasonGUI>();

        int lastClearedSeason = SSHProgressData.Instance.LastClearedLevel / SSHeroValues.LEVELS_PER_SEASON;
        int totalSeasons = AssetReferences.Instance.Seasons.Count;

        // Each call passes isPrevious=false, so each season becomes the first sibling, and after
        // ascending loads the highest season is the first child of the content.
        for (int i = Mathf.Max(0,lastClearedSeason-1); i <= Mathf.Min(totalSeasons-1,lastClearedSeason+1); i++)
        {
            LoadSeason(i);
        }
    }

    /// <summary>
    /// A field initializer runs before the constructor body, so LoadSeasons starts with this empty
    /// list even though the field is declared after use.
    /// </summary>
    private List<SeasonGUI> m_loadedSeasons = new List<SeasonGUI>();
    /// <summary>
    /// Holds the last normalized y seen by OnMapScroll; -1 means no scroll event has arrived yet.
    /// </summary>
    private float m_currentScroll = -1.0f;

    /// <summary>
    /// isPrevious=true loads a lower season while scrolling down: it becomes the last sibling and
    /// the highest season is evicted. false loads a higher season as the first sibling and evicts
    /// the lowest.
    /// </summary>
    private void LoadSeason(int i,bool isPrevious = false)
    {
        GameObject seasonObj = UnityEngine.Object.Instantiate(AssetReferences.Instance.Seasons[i],m_mapScrollViewContent);

        if (isPrevious)
        {
            seasonObj.transform.SetAsLastSibling();
        }
        else
        {
            seasonObj.transform.SetAsFirstSibling();
        }

        SeasonGUI season = seasonObj.GetComponent<SeasonGUI>();
        season.Init(i);
        m_loadedSeasons.Add(season);

        // Example: seasons 3, 4 and 5 are loaded and scrolling up loads 6. The count is now 4,
        // which exceeds 3, so season 3 is destroyed, leaving 4, 5 and 6.
        if (m_loadedSeasons.Count > MAX_LOADED_SEASONS)
        {
            SeasonGUI seasonToDelete = FindLoadedSeason(!isPrevious ? FindMinLoadedSeason() : FindMaxLoadedSeason());
            m_loadedSeasons.Remove(seasonToDelete);
            UnityEngine.Object.Destroy(seasonToDelete.gameObject);

            // The content's children changed, so the parent DragHandler is asked to Resnap with
            // the load direction. A backward load always triggers this; a forward load does so
            // only when a season was evicted.
            m_mapScrollView.GetComponentInParent<DragHandler>().Resnap(isPrevious);
        }
        else if (isPrevious)
        {
            m_mapScrollView.GetComponentInParent<DragHandler>().Resnap(true);
        }

        // When the highest loaded season lies beyond the last unlocked one, fog is placed over it.
        // OnMapScroll allows exactly one such season to load.
        if (FindMaxLoadedSeason() > SSHProgressData.Instance.GetLastUnlockedSeason())
        {
            BefogTopSeason();
        }
    }

    /// <summary>
    /// Targets the button of LastClearedLevel+1 and falls back to LastClearedLevel's button when
    /// the next one is not loaded. If neither is loaded, endAction runs at once so the post-match
    /// chain continues. Returns the chosen button, or null.
    /// </summary>
    private LevelButtonGUI MoveProgressMark(Action endAction = null)
    {
        int nextLevel = SSHProgressData.Instance.LastClearedLevel + 1;
        LevelButtonGUI nextLevelObject = FindLevelFromGlobalIndex(nextLevel);
        // nextLevel-1 equals LastClearedLevel, so the -1 check skips the previous lookup when
        // nothing has been cleared yet.
        LevelButtonGUI prevLevelObject = (nextLevel - 1) != -1 ? FindLevelFromGlobalIndex(nextLevel - 1) : null;

        if (nextLevelObject != null || prevLevelObject != null)
        {
            nextLevelObject = nextLevelObject ?? prevLevelObject;
            ProgressLevelMark.MovePosition(nextLevelObject, endAction);
        }
        else
        {
            endAction.Invoke();
        }

        return nextLevelObject;
    }

    public ProgressMark ProgressLevelMark { get; private set; }

    /// <summary>
    /// Unlike MoveProgressMark, this steps back one level when the next level is still locked.
    /// Example: cleared 7 and level 8 locked means the mark targets 7 with 6 as previous.
    /// </summary>
    private void InitProgressMark()
    {
        int nextLevel = SSHProgressData.Instance.LastClearedLevel + 1;
        nextLevel = SSHProgressData.Instance.IsLevelUnlocked(nextLevel) ? nextLevel : nextLevel - 1;

        LevelButtonGUI nextLevelObject = FindLevelFromGlobalIndex(nextLevel);
        LevelButtonGUI prevLevelObject = (nextLevel - 1) != -1 ? FindLevelFromGlobalIndex(nextLevel - 1) : null;

        if (nextLevelObject != null || prevLevelObject != null)
        {
            nextLevelObject = nextLevelObject ?? prevLevelObject;
            // The mark is created and initialised only once; later calls leave the existing mark
            // alone.
            if (ProgressLevelMark == null)
            {
                ProgressLevelMark = LevelManager.Instance.CreateProgressMark(m_mapScrollViewContent.transform);
                ProgressLevelMark.Init(nextLevelObject, prevLevelObject);
            }
        }
    }

    /// <summary>
    /// SetParent keeps world position and scale by default, so the anchored position, horizontal
    /// size delta and scale are reset afterwards. The fog then sits at the origin of the top
    /// season's Map child, keeping its prefab height.
    /// </summary>
    private void BefogTopSeason()
    {
        if (m_mapClouds == null)
        {
            m_mapClouds = UnityEngine.Object.Instantiate(AssetReferences.Instance.TopFogClouds).transform;
        }

        m_mapClouds.gameObject.SetActive(true);
        m_mapClouds.SetParent(FindLoadedSeason(FindMaxLoadedSeason()).transform.Find("Map"));
        (m_mapClouds as RectTransform).anchoredPosition = Vector2.zero;
        (m_mapClouds as RectTransform).sizeDelta = new Vector2(0, (m_mapClouds as RectTransform).sizeDelta.y);
        (m_mapClouds as RectTransform).localScale = Vector3.one;
    }

    /// <summary>
    /// Scans the team-selection entries from last to first and checks only the latest entry whose
    /// EventLevel is below lastLevel. Example: entries at levels 5 and 20 with lastLevel 12 means
    /// entry 0 is checked, and a popup opens if the player's team count is not 1 and none of that
    /// entry's team names are among the player's teams.
    /// </summary>
    private void CheckTeamSelection(int lastLevel)
    {
        if (m_teamSelectionLevel != -1)
        {
            return;
        }
        var teamSelectionData = TutorialConfiguration.Instance.TeamsSelection;

        for (int i = teamSelectionData.Length - 1; i >= 0; i--)
        {
            if (teamSelectionData[i].EventLevel < lastLevel)
            {
                if (SSHProgressData.Instance.GetPlayerTeamsAmount() != (i + 1) && !teamSelectionData[i].TeamNames.Intersect(SSHProgressData.Instance.GetPlayerTeams()).Any())
                {
                    PopupLauncher.TeamSelectionPopup(Popup01, teamSelectionData[i].EventLevel);
                }

                break;
            }
        }
    }
    #region Show/Hide

    /// <summary>
    /// updateInfo refreshes every loaded button and waits for the Facebook friends list before
    /// hiding loading. dontHideLoading keeps the loading screen up and also skips the star and coin
    /// effects, progress-mark creation and the Facebook reward. focusLastUnlockedLevel snaps to the
    /// next level instead of the last launched one.
    /// </summary>
    public void Show(bool updateInfo = false,bool dontHideLoading = false,bool focusLastUnlockedLevel = false)
    {
        m_mainNavigationCanvas.gameObject.SetActive(true);

        if (updateInfo)
        {
            UpdateLoadedLevelsData();
            // The success and failure callbacks both hide loading; only success refreshes friend
            // data and the flow flags.
            FacebookMNG.Instance.UpdateFacebookFriendsList(() =>
            {
                UpdateLoadedLevelsFacebookData();
                if (!dontHideLoading)
                {
                    SSHMenu.Instance.HideLoading();
                }
                SSHFlow.UpdateFlags();
            }, () =>
            {
                if (!dontHideLoading)
                {
                    SSHMenu.Instance.HideLoading();
                }
            });
        }
        else
        {
            // Without updateInfo, only the buttons for the last cleared and last unlocked levels
            // are refreshed.
            UpdateLevelData(SSHProgressData.Instance.LastClearedLevel);
            UpdateLevelData(SSHProgressData.Instance.GetLastUnlockedLevel());
            if (!dontHideLoading)
            {
                SSHMenu.Instance.HideLoading();
            }
            SSHFlow.UpdateFlags();
        }

        OnStarsUpdated();

        m_energyBarGUI.UpdateEnergyBar(false);

        OnCoinsUpdated();

        // These world positions are stored on SSHMenu before the effects below run, because the
        // effects read the star and coin targets back from there.
        SSHMenu.Instance.SetCoinIconPosition(m_UI.Find("CurrencyBar/CurrenciesLayout/Coins/Coin").position);
        SSHMenu.Instance.SetPopularityCurrencyIconPosition(m_UI.Find("CurrencyBar/CurrenciesLayout/PopularityCurrency/Icon").position);
        SSHMenu.Instance.SetEnergyIconPosition(m_UI.Find("Floating/Energy/EnergyMainIcon").position);
        SSHMenu.Instance.SetStarIconPosition(m_UI.Find("CurrencyBar/CurrenciesLayout/TotalStars/IconStar").position);
        SSHMenu.Instance.SetCurrentCoinLabel(m_coinsText);
        SSHMenu.Instance.SetCurrentPopularityCurrencyLabel(m_popularityCurrencyText);
        
        CheckFlow();
        
        if (SSHFlow.StarCounterEnabled && !dontHideLoading && SSHProgressData.Instance.LastClearedLevel > 0)
        {
            // The fly effect waits 1 second while the star counter tutorial flag is set, and
            // starts at once otherwise.
            ShowStarEffect(SSHFlow.StarCounterTutorial ? 1.0f : 0.0f);
        }

        int lastPlayed = LevelManager.Instance.GetLaunchedLevelIndex();
        if (SSHFlow.CoinsCounterEnabled && !dontHideLoading && lastPlayed >= 0)
        {
            ShowCoinsEffect();
        }

        if (!dontHideLoading && ProgressLevelMark == null)
        {
            // The progress mark is created after the loading screen ends, which this coroutine
            // waits up to about one second for.
            Timing.StartUpdateCoroutine(InitProgressMarkAfterLoading());
        }

        // Example: nothing launched yet (-1), LastClearedLevel 9 and MaxLevel 100 gives a snap to
        // level 10; at the end of the game the value is capped at MaxLevel. Otherwise the map
        // snaps to the last launched level.
        int levelToSnap = LevelManager.Instance.LastLaunchedLevelIndex == -1 || focusLastUnlockedLevel ? 
            Mathf.Min(SSHProgressData.Instance.LastClearedLevel + 1,SSHProgressData.Instance.MaxLevel) 
            : LevelManager.Instance.LastLaunchedLevelIndex;

        SnapTo(FindLevelFromGlobalIndex(levelToSnap).transform as RectTransform);

        if (m_facebookReward && !dontHideLoading)
        {
            Timing.StartUpdateCoroutine(FacebookReward());
        }

        CheckTeamSelection(SSHProgressData.Instance.GetLastUnlockedLevel());
    }

    /// <summary>
    /// Puts the target at the viewport's vertical centre. The offset is the content-to-target
    /// distance in ScrollRect space plus half the viewport height, clamped to [-content height, 0].
    /// </summary>
    public void SnapTo(RectTransform target)
    {
        // Forces layout so that freshly instantiated seasons report current positions before they
        // are measured.
        Canvas.ForceUpdateCanvases();

        RectTransform content = m_mapScrollViewContent.GetComponent<RectTransform>();
        ScrollRect scrollRect = m_mapScrollView.GetComponent<ScrollRect>();



        Vector2 newPos = content.anchoredPosition;
        float snapPos = (scrollRect.transform.InverseTransformPoint(content.position).y - scrollRect.transform.InverseTransformPoint(target.position).y) + (scrollRect.viewport.rect.size.y / 2);
        

        newPos.y = Mathf.Clamp(snapPos, -(m_mapScrollViewContent as RectTransform).sizeDelta.y, 0);

        content.anchoredPosition = newPos;
    }

    /// <summary>
    /// Same formula as SnapTo, but the viewport height is divided by offset. For a 1000-unit
    /// viewport, offset 2 adds 500 (centre), 1.25 adds 800 and 4.2 adds about 238. The move is
    /// animated instead of being applied directly.
    /// </summary>
    public void SnapToTween(RectTransform target, Action endAction = null,float offset = 2.0f)
    {
        Canvas.ForceUpdateCanvases();

        RectTransform content = m_mapScrollViewContent.GetComponent<RectTransform>();
        ScrollRect scrollRect = m_mapScrollView.GetComponent<ScrollRect>();

        Vector2 newPos = content.anchoredPosition;
        float snapPos = (scrollRect.transform.InverseTransformPoint(content.position).y - scrollRect.transform.InverseTransformPoint(target.position).y) + (scrollRect.viewport.rect.size.y / offset);

        newPos.y = Mathf.Clamp(snapPos, -(m_mapScrollViewContent as RectTransform).sizeDelta.y, 0);

        m_MapTweener.From = content.anchoredPosition;
        m_MapTweener.To = newPos;

        // Clearing listeners keeps an earlier tween's callback from firing when this tween ends.
        m_MapTweener.OnEndReached.RemoveAllListeners();

        if(endAction != null)
        {
            m_MapTweener.OnEndReached.AddListener(() => endAction());
        }

        m_MapTweener.Play();

    }

    /// <summary>
    /// Vertical normalized position runs from 0 at the bottom to 1 at the top. The first event only
    /// records the value, so direction is judged from the second event onward.
    /// </summary>
    public void OnMapScroll(Vector2 point)
    {
        if (m_currentScroll == -1.0f)
        {
            m_currentScroll = point.y;
        }

        if (m_currentScroll < point.y)
        {
            // Moving up past 0.85 loads the next season if it exists and the highest loaded season
            // is not past the last unlocked one; at equality one locked season loads and gets
            // fogged.
            if (point.y > 0.85f && FindMaxLoadedSeason() < (AssetReferences.Instance.Seasons.Count - 1) 
                && FindMaxLoadedSeason() <= SSHProgressData.Instance.GetLastUnlockedSeason())
            {
                LoadSeason(FindMaxLoadedSeason() + 1);
            }
        }
        else if(m_currentScroll > point.y)
        {
            // Moving down below 0.15 loads the previous season unless season 0 is already loaded.
            if (point.y < 0.15f && FindMinLoadedSeason() > 0)
            {
                LoadSeason(FindMinLoadedSeason() - 1,true);
            }
        }

        m_currentScroll = point.y;
    }

    public void GoToShopLikes()
    {
        SSHSound.Button();

        DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.LikesShop);
        m_mainNavigationScroll.GoToScreen(2);
        m_shopGui.GoToTab(ShopContent.ShopProduct.ProductType.LIKE);
    }

    private void CheckFlow()
    {
        SSHFlow.UpdateFlags();
		// The TotalStars entry, two levels above the star text, is shown or hidden as a whole.
		m_starsAmount.transform.parent.parent.gameObject.SetActive(SSHFlow.StarCounterEnabled);        
        m_coinsButton.gameObject.SetActive(SSHFlow.CoinsCounterEnabled);
        m_settingsButton.transform.parent.gameObject.SetActive(SSHFlow.ConfigButtonsEnabled);

        m_energyButton.gameObject.SetActive(SSHFlow.EnergyTutorialAlreadyShowed());

        m_settingsButton.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only MAP_VIDEO_REWARD and TEAM_SELECTION keep eventLevel, and a later event of either type
    /// overwrites the stored level. Duplicate events are queued again.
    /// </summary>
    public void SetPostMatchEvent(SSHMenu.PostMatchEvent postMatchEvent, int eventLevel = -1)
    {
        m_postMatchEvents.Enqueue(postMatchEvent);
        if(postMatchEvent == SSHMenu.PostMatchEvent.MAP_VIDEO_REWARD)
        {
            m_mapVideoRewardUnlocked = eventLevel;
        }
        else if(postMatchEvent == SSHMenu.PostMatchEvent.TEAM_SELECTION)
        {
            m_teamSelectionLevel = eventLevel;
        }
    }

    /// <summary>
    /// Returns false for an empty queue, as Contains alone would.
    /// </summary>
    public bool CheckPostMatchEvent(SSHMenu.PostMatchEvent postMatch)
    {
        bool exist = false;
        if(m_postMatchEvents.Count >= 1)
        {
            exist = m_postMatchEvents.Contains(postMatch);
        }

        return exist;
    }

    /// <summary>
    /// Handles one event per call. Each case either calls PostMatch directly or passes it as the
    /// completion callback, so the chain ends when the queue is empty or when a case does not
    /// continue it.
    /// </summary>
    public void PostMatch()
    {
        if(m_postMatchEvents.Count == 0)
        {
            return;
        }

        if(m_postMatchEvents.Count > 1)
        {
            // OrderBy sorts by the enum's underlying value and keeps the order of equal events.
            // Events queued during a handler are re-sorted on the next call.
            m_postMatchEvents = new Queue<SSHMenu.PostMatchEvent>(m_postMatchEvents.OrderBy(x => x));
        }

        switch (m_postMatchEvents.Dequeue())
        {
            case SSHMenu.PostMatchEvent.TEAM_SELECTION:
                PopupLauncher.TeamSelectionPopup(Popup01, m_teamSelectionLevel, PostMatch);
                break;
            case SSHMenu.PostMatchEvent.MAP_VIDEO_REWARD:
                ShowMapVideoButton(m_mapVideoRewardUnlocked);
                m_mapVideoRewardUnlocked = -1;
                // The video-reward button appears without waiting for anything, so the chain
                // continues immediately.
                PostMatch();
                break;
            case SSHMenu.PostMatchEvent.GAME_END:
                PopupLauncher.GameFinishedPopup(Popup01,PostMatch);
                break;
            case SSHMenu.PostMatchEvent.RANK_UP:
                PopupLauncher.RankUpPopup(Popup01, PostMatch);
                break;
            case SSHMenu.PostMatchEvent.ASSESSMENT:
                PopupLauncher.ShowAssesmentPopup(SSHMenu.Instance.MapUI.Popup02,PostMatch);
                break;
			case SSHMenu.PostMatchEvent.LEVEL_STARS_LOCK:
                // The remaining events stay queued if the launched level's season is not loaded,
                // because PostMatch is not called in that branch.
                LevelButtonGUI lastLevel = FindLevelFromGlobalIndex(LevelManager.Instance.GetLaunchedLevelIndex());

				if (lastLevel != null)
				{
                    LockUI(true);
                    lastLevel.UpdateStarsUIPostMatch(()=>{
                        LockUI(false);
                        PostMatch();
                    });
				}
				else
				{
					Crashlytics.Log("level estaba a NULL en PosMatch().");
				}

				break;
            case SSHMenu.PostMatchEvent.LEVEL_STARS:
                LevelButtonGUI oldLevel = FindLevelFromGlobalIndex(LevelManager.Instance.GetLaunchedLevelIndex());

				if (oldLevel != null)
				{
                    oldLevel.UpdateStarsUIPostMatch(PostMatch);
                }
                else
                {
                    Crashlytics.Log("oldLevel estaba a NULL en PosMatch().");
                }
                break;
            case SSHMenu.PostMatchEvent.SEASON_LOCKED:
                // Scrolls to the next level, then compares total stars with
                // STARS_NEEDED_PER_SEASON times its season. With 30 per season and season 2, 55
                // stars plays the waiting animation and popup, while 60 stars queues
                // SEASON_UNLOCK.
                SnapToTween(FindLevelFromGlobalIndex(SSHProgressData.Instance.LastClearedLevel + 1).transform as RectTransform, () =>
                {
                    int seasonIndex = SSHProgressData.Instance.GetSeason(SSHProgressData.Instance.LastClearedLevel + 1);
                    if (SSHProgressData.Instance.GetTotalStars() < SSHeroValues.STARS_NEEDED_PER_SEASON * seasonIndex)
                    {
                        LockUI(true);
                        Timing.StartUpdateCoroutine(TryUnlockSeasonAfterTime(0.5f, 1.0f, () =>
                        {
                            LockUI(false);
                            PostMatch();
                        }));
                    }
                    else
                    {
                        SetPostMatchEvent(SSHMenu.PostMatchEvent.SEASON_UNLOCK);
                        PostMatch();
                    }

                },1.25f);
                break;
            case SSHMenu.PostMatchEvent.SEASON_UNLOCK:

                LockUI(true);


                // On success, the loaded season is unlocked and its first level refreshed. On
                // failure, the season is not loaded, only the lock is lifted, and the chain stops
                // there.
                int season = SSHProgressData.Instance.GetSeason(SSHProgressData.Instance.LastClearedLevel + 1);
                UnlockSeasonEvent(season, () => {
                    LockUI(false);
                    SeasonGUI loadedSeason = GetLoadedSeason(season);
					loadedSeason.UnlockSeason();
					loadedSeason.UpdateLevelData(0);
					PostMatch();
				}, () => {
					LockUI(false);
				});

				// PlayfabSaveData runs as soon as the flow starts, not in either callback.
				SSHProgressData.Instance.PlayfabSaveData();
				break;            
            case SSHMenu.PostMatchEvent.MARK_MOVE:
                LockUI(true);
                // The mark moves only after the loading screen is gone, and the chain resumes when
                // its move ends.
                Timing.StartUpdateCoroutine(ShowProgressMarkAfterLoading(() => {
                    LockUI(false);
                    PostMatch();
                }));
                break;
            case SSHMenu.PostMatchEvent.SEASON_REACHED:
                // Offset 4.2 leaves the next level about a quarter of the viewport height from the
                // bottom edge of the content offset.
                SnapToTween(FindLevelFromGlobalIndex(SSHProgressData.Instance.LastClearedLevel + 1).transform as RectTransform, () =>
                {
                    PostMatch();
                },4.2f);
                break;
            case SSHMenu.PostMatchEvent.AUTOPOPUP:
                AutoOpenPopUp(PostMatch);
                break;
		}
    }

    private IEnumerator<float> LockUICoroutine(bool value, float seconds)
    {
        yield return Timing.WaitForSeconds(seconds);
        LockUI(value);
    }

    /// <summary>
    /// Polls IsLoading every 0.05 s for at most 20 tries (about 1 s), then waits the delay, plays
    /// the waiting animation and waits again. Closing the popup queues SEASON_UNLOCK; endAction
    /// runs right after the popup is launched, not when it closes.
    /// </summary>
    private IEnumerator<float> TryUnlockSeasonAfterTime(float delaySeconds,float waitSecondsAfterAnim, Action endAction = null)
    {
        for (int tries = 0; SSHMenu.Instance.IsLoading() && tries < 20; tries++)
        {
            yield return Timing.WaitForSeconds(0.05f);
        }
        yield return Timing.WaitForSeconds(delaySeconds);
        int seasonIndex = SSHProgressData.Instance.GetSeason(SSHProgressData.Instance.LastClearedLevel + 1);
        SeasonGUI season = GetLoadedSeason(seasonIndex);
        season.PlayWaitToUnlockSeason();
        yield return Timing.WaitForSeconds(waitSecondsAfterAnim);
        season.LaunchSeasonUnlockPopup(() =>
        {

            SetPostMatchEvent(SSHMenu.PostMatchEvent.SEASON_UNLOCK);
            PostMatch();
        }
        );
        endAction();
    }

    /// <summary>
    /// If the season is loaded, the message popup is shown unless it was already shown, and the
    /// unlock flow runs after it. If the season is not loaded, the message is shown once, the flag
    /// is set, and failedAction runs. The flag is saved either way.
    /// </summary>
    private void UnlockSeasonEvent(int season, Action endAction = null, Action failedAction = null)
    {
        if (ContainsLoadedSeason(season))
        {
			if (m_PopupSeasonShown)
            {
                UnlockSeasonMapFlow(season, endAction);
            }
            else
            {
                PopupLauncher.ShowUnlockedSeasonMessagePopup(Popup02, season, () =>
                {
                    UnlockSeasonMapFlow(season, endAction);
                });
            }

            m_PopupSeasonShown = false;
        }
        else
        {
            if (m_PopupSeasonShown == false)
			{
                PopupLauncher.ShowUnlockedSeasonMessagePopup(Popup02, season);
                m_PopupSeasonShown = true;
            }
			if (failedAction != null)
			{
				failedAction();
			}
		}

        PlayerPrefs.SetString("PopupSeasonShown", m_PopupSeasonShown.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Tweens to the next level, plays the season's unlock animation, and then queues MARK_MOVE and
    /// AUTOPOPUP before endAction, so the caller's PostMatch picks them up.
    /// </summary>
    private void UnlockSeasonMapFlow(int seasonIndex, Action endAction = null)
    {
        try
        {
            LockUI(true);

            SnapToTween(FindLevelFromGlobalIndex(SSHProgressData.Instance.LastClearedLevel + 1).transform as RectTransform, () =>
            {
                SeasonGUI season = GetLoadedSeason(seasonIndex);
                season.PlayUnlockedSeason(()=>
                {
                    SetPostMatchEvent(SSHMenu.PostMatchEvent.MARK_MOVE);
                    SetPostMatchEvent(SSHMenu.PostMatchEvent.AUTOPOPUP);
                    endAction();
                });
            },1.25f);
        }
        catch (NullReferenceException exception)
        {
            // Only the index and the loaded count are logged, enough to tell whether
            // GetLoadedSeason found the season.
            SSHeroCrashlytics.Log(exception, "[Excepcion en MapUI UnlockSeasonMapFlow]: \n",
                seasonIndex,
                m_loadedSeasons.Count
            ); 
        }
    }

    /// <summary>
    /// Skips levels already unlocked or viewed. The level's position in VideoRewardLevels is split
    /// into a season and a local index; with 3 rewards per season, index 7 gives season 2, slot 1.
    /// The reward is marked unlocked only when that season is loaded.
    /// </summary>
    private void ShowMapVideoButton(int videoRewardLevel)
    {
        if (!SSHProgressData.Instance.MapVideoRewardsUnlocked.Contains(videoRewardLevel)
            && !SSHProgressData.Instance.MapVideoRewardsViewed.Contains(videoRewardLevel))
        {
            int globalVideoRewardIndex = TutorialConfiguration.Instance.VideoRewardLevels.IndexOf(videoRewardLevel);

            int season = globalVideoRewardIndex / SSHeroValues.VIDEO_REWARDS_PER_SEASON;
            int localVideoRewardIndex = globalVideoRewardIndex % SSHeroValues.VIDEO_REWARDS_PER_SEASON;

			for (int i = 0; i < m_loadedSeasons.Count; i++)
            {
                if(m_loadedSeasons[i].Season == season)
                {
					m_loadedSeasons[i].ShowMapVideoReward(localVideoRewardIndex, season, SSHProgressData.Instance.SetVideoRewardAsViewed, videoRewardLevel);
                    SSHProgressData.Instance.SetVideoRewardAsUnlocked(videoRewardLevel);
                    break;
                }
            }
        }
    }

	public void Hide()
    {
        m_mainNavigationCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// The launch popup is spawned into Bubble01, and closeAction is handed to the popup.
    /// </summary>
    public void ShowLevelLaunchPopup(int level,Action closeAction = null)
    {
        LaunchLevelGUI.SpawnLaunchLevelPopup(Bubble01, level, closeAction);
    }

    #endregion

    #region UpdateUI
    public void OnStarsUpdated()
    {
        // The "00" format pads to two digits: 7 shows "07", while 123 stays "123".
        m_starsAmount.text = SSHProgressData.Instance.GetTotalStars().ToString("00");
    }
    public void OnEnergyUpdated()
    {
        m_energyBarGUI.OnEnergyUpdated();
    }
	public void OnEnergyUpdated(bool sound)
	{
		m_energyBarGUI.UpdateEnergyBar(sound);
	}
    public void OnCoinsUpdated()
    {
        m_coinsText.text = SSHProgressData.Instance.Coins.ToString();
    }

    public void NewStarEarned(int level, int star)
    {
        Debugger.Log("HIGHLIGHTS", "<color=yellow>NewStarEarned " + level + "</color>");
        // The pair is {global level, star}, and ShowStarEffect reads only the level, to place the
        // particle origin.
        m_newStars.Add(new int[] { level, star});
    }
    #endregion

    #region FacebookRewards

    public void GiveFacebookRewardOnNextShow()
    {
        Debugger.Log("HIGHLIGHTS","<color=#ff6666>Dar recompensa al mostrar mapa</color>");
        m_facebookReward = true;
    }

    #endregion

    #region Seasons
    /// <summary>
    /// Unlocking only deactivates the popup that an earlier LockUI(true) created or reactivated.
    /// </summary>
    public void LockUI(bool locked)
	{
        if (locked)
        {
            
            if(m_LockUIPopUp != null)
            {
                m_LockUIPopUp.SetActive(true);
            }
            else
            {
                m_LockUIPopUp = PopupLauncher.LockUIPopUp(Popup02);
            }
        }
        else
        {
            m_LockUIPopUp.SetActive(false);
        }
	}
    /// <summary>
    /// Returns the first loaded season with that index, or null when it is not loaded.
    /// </summary>
    public SeasonGUI GetLoadedSeason(int season)
    {
        SeasonGUI seasonGUI = null;
        bool found = false;
        for (int i = 0; i < m_loadedSeasons.Count && !found; i++)
        {
            if(m_loadedSeasons[i].Season == season)
            {
                seasonGUI = m_loadedSeasons[i];
                found = true;
            }
        }

        return seasonGUI;
    }
    public bool ContainsLoadedSeason(int season)
    {
        bool found = false;
        for (int i = 0; i < m_loadedSeasons.Count && !found; i++)
        {
            if (m_loadedSeasons[i].Season == season)
            {
                found = true;
            }
        }

        return found;
    }
    #endregion

    #region UpdateLevelButtonsUI

    private void UpdateLoadedLevelsData()
    {
        for (int i = 0; i < m_loadedSeasons.Count; i++)
        {
            m_loadedSeasons[i].UpdateAllLevelsData();
            m_loadedSeasons[i].UpdateSeasonInfo();
        }
    }

    private void UpdateLoadedLevelsFacebookData()
    {
        for (int i = 0; i < m_loadedSeasons.Count; i++)
        {
            m_loadedSeasons[i].UpdateAllLevelsFacebookData();
        }
    }

    /// <summary>
    /// Refreshes the one button of the matching season, but updates season info on every loaded
    /// season.
    /// </summary>
    private void UpdateLevelData(int levelGlobalIndex)
    {
        int seasonOfLevel = SSHProgressData.Instance.GetSeason(levelGlobalIndex);

        for (int i = 0; i < m_loadedSeasons.Count; i++)
        {
            if (m_loadedSeasons[i].Season == seasonOfLevel)
            {   
                // GetSeasonLevel converts the global index into the season-local index that
                // SeasonGUI.UpdateLevelData expects.
                int levelOfSeason = SSHProgressData.Instance.GetSeasonLevel(levelGlobalIndex);
                m_loadedSeasons[i].UpdateLevelData(levelOfSeason);
            }
            
            m_loadedSeasons[i].UpdateSeasonInfo();
        }
    }

    #endregion

    #region Utility

    private SeasonGUI FindLoadedSeason(int season)
    {
        for (int i = 0; i < m_loadedSeasons.Count; i++)
        {
            if(m_loadedSeasons[i].Season == season)
            {
                return m_loadedSeasons[i];
            }
        }
        return null;
    }

    private int FindMaxLoadedSeason()
    {
        // Returns -1 when no seasons are loaded.
        int maxVal = -1;
        foreach (var item in m_loadedSeasons)
        {
            if(item.Season > maxVal)
            {
                maxVal = item.Season;
            }
        }
        return maxVal;
    }

    private int FindMinLoadedSeason()
    {
        // Returns int.MaxValue when no seasons are loaded.
        int minVal = int.MaxValue;
        foreach (var item in m_loadedSeasons)
        {
            if (item.Season < minVal)
            {
                minVal = item.Season;
            }
        }
        return minVal;
    }

    /// <summary>
    /// Um nivel en definicion global, es decir level 3/ es el indice del level 3 del season 1
    /// </summary>
    /// <param name="levelIndex"></param>
    /// <returns></returns>
    private LevelButtonGUI FindLevelFromGlobalIndex(int levelIndex)
    {
        // Example: with 20 levels per season, index 43 gives season 2, button 3. For -1, C# gives
        // -1/20 = 0 and -1%20 = -1, which is clamped to button 0 of season 0. Returns null when
        // the season is not loaded.
        int season = levelIndex / SSHeroValues.LEVELS_PER_SEASON;
        int level = levelIndex % SSHeroValues.LEVELS_PER_SEASON;
        level = level >= 0 ? level : 0;

        SeasonGUI seasonGUI = FindLoadedSeason(season);

		return seasonGUI != null ? FindLoadedSeason(season).Levels[level] : null;
    }

    #endregion

    #region MapEffects

    private void ShowStarEffect(float waitTime)
    {

        // The label starts at the total minus the new stars, and each arriving particle adds one.
        // For 25 stars with 3 new, it shows 22 and then counts 23, 24, 25.
        int starAmount = SSHProgressData.Instance.GetTotalStars() - m_newStars.Count;

        m_starsAmount.text = starAmount.ToString("00");

        foreach (int[] level in m_newStars)
        {
            RectTransform localParticlesPos = FindLevelFromGlobalIndex(level[0]).gameObject.GetComponent<RectTransform>();
			SSHEffects.StarsAfterTime(waitTime, localParticlesPos.position, SSHMenu.Instance.GetStarIconPosition(), 1, 1.0f, () => {
                SSHSound.StarHud();
                SSHMenu.Instance.HUD.PlayStarsTween();
				starAmount++;
				m_starsAmount.text = starAmount.ToString("00");
			});
        }

        // Clearing the list keeps the next Show from replaying the same stars.
        m_newStars.Clear();
    }

    private void ShowCoinsEffect()
    {
        if(SSHProgressData.Instance.CoinsFromLastLevel > 0)
        {
            // The label starts at the balance before the level's coins and counts up as coins
            // land.
            int coinsAmount = SSHProgressData.Instance.Coins - SSHProgressData.Instance.CoinsFromLastLevel;

			m_coinsText.text = coinsAmount.ToString();

            int flyingCoinValue;
            if (SSHProgressData.Instance.CoinsFromLastLevel <= 50)
            {
                flyingCoinValue = 5;
            }
            else if (SSHProgressData.Instance.CoinsFromLastLevel <= 200)
            {
                flyingCoinValue = 10;
            }
            else
            {
                flyingCoinValue = 20;
            }

            // Example: 137 coins uses a value of 10, giving 13 coins worth 10 and 7 worth 1 (20 in
            // flight). The first 13 arrivals add 10 each (130) and the last 7 add 1, ending at
            // 137.
            int flyingCoins = SSHProgressData.Instance.CoinsFromLastLevel / flyingCoinValue;
            int remaingCoins = SSHProgressData.Instance.CoinsFromLastLevel % flyingCoinValue;
            Vector3 positionToLaunchFromm = FindLevelFromGlobalIndex(LevelManager.Instance.GetLaunchedLevelIndex()).transform.position;

            int totalFlyingCoins = 0;
            SSHEffects.Coins(positionToLaunchFromm, SSHMenu.Instance.GetCoinIconPosition(), (flyingCoins + remaingCoins), 1.0f,() => {
                totalFlyingCoins += 1;
                if(totalFlyingCoins <= flyingCoins)
                {
                    coinsAmount += flyingCoinValue;
                }
                else
                {
                    coinsAmount++;
                }
                m_coinsText.text = coinsAmount.ToString();
                SSHMenu.Instance.HUD.PlayCoinsTween();
                SSHSound.CoinHud();
            });
            
			// Resetting to zero keeps the next Show from playing the effect again for the same
			// level.
			SSHProgressData.Instance.CoinsFromLastLevel = 0;
		}
    }

    private IEnumerator<float> ShowProgressMarkAfterLoading(Action endAction = null)
    {
        // Waits for the loading screen for at most 20 × 0.05 s, then moves the mark even if
        // loading is still shown.
        for (int tries = 0; SSHMenu.Instance.IsLoading() && tries < 20; tries++)
        {
            yield return Timing.WaitForSeconds(0.05f);
        }

        MoveProgressMark(endAction);
    }

    private IEnumerator<float> InitProgressMarkAfterLoading()
    {
        for (int tries = 0; SSHMenu.Instance.IsLoading() && tries < 20; tries++)
        {
            yield return Timing.WaitForSeconds(0.05f);
        }

        InitProgressMark();
    }

    #endregion

    #region ConfigButtons

    /// <summary>
    /// Instantiates the same prefab twice, showing only the options icon on one and only the exit
    /// icon on the other, and starts the coroutine that removes both on the next tap.
    /// </summary>
    private void ShowSettingsButtons()
    {
        if (m_settingsShown)
        {
            return;
        }
        
        m_settingsShown = true;

        Timing.StartUpdateCoroutine(CloseSettingsOnTap());

        Transform buttonParent = m_settingsButton.transform.parent.Find("ButtonContainer");

        m_optionsButton = UnityEngine.Object.Instantiate(AssetReferences.Instance.ButtonSettingsContainer, buttonParent).GetComponent<Button>();
        m_optionsButton.onClick.AddListener(() => 
        {
            SSHSound.Button();
            OptionsGUI.SpawnOptionsPopup(Popup01);
        });
        m_optionsButton.transform.Find("IconOptions").gameObject.SetActive(true);
        m_optionsButton.transform.Find("IconExit").gameObject.SetActive(false);

        m_exitButton = UnityEngine.Object.Instantiate(AssetReferences.Instance.ButtonSettingsContainer, buttonParent).GetComponent<Button>();
        m_exitButton.onClick.AddListener(() => 
        {
            SSHSound.Button();
            // Exit asks for confirmation first, and only the yes callback returns to the title
            // screen.
            PopupLauncher.YesNoPopup(Popup01, Localization.Get("K_BackToTitle"), () => { SSHMenu.Instance.GoToTitleScreen(); });

        });
        m_exitButton.transform.Find("IconOptions").gameObject.SetActive(false);
        m_exitButton.transform.Find("IconExit").gameObject.SetActive(true);

    }
    private void HideSettingsButton()
    {
        // Clearing the flag lets the next settings tap create the buttons again.
        m_settingsShown = false;

        UnityEngine.Object.Destroy(m_optionsButton.gameObject);
        UnityEngine.Object.Destroy(m_exitButton.gameObject);
    }

    private IEnumerator<float> CloseSettingsOnTap()
    {
        // Button clicks fire on pointer release, so the frame that opened the menu can still
        // report GetMouseButtonUp; yielding first skips that frame.
        yield return 0;
        while (!Input.GetMouseButtonUp(0))
        {
            yield return 0;
        }

        // Waits one more frame after the release before the buttons are destroyed.
        yield return 0;

        HideSettingsButton();
    }

    #endregion

    #region FacebookRewards

    private IEnumerator<float> FacebookReward()
    {
        Debugger.Log("HIGHLIGHTS", "<color=#ff6666>Recompensa de facebook</color>");

        // Waits three frames before granting coins.
        yield return 0;

        yield return 0;

        yield return 0;

        SSHProgressData.Instance.AddCoins(SSHeroValues.COINS_FACEBOOK_REWARD, PlayfabManager.CoinsGainReason.COINS_FACEBOOK_REWARD);

        Text coinText = SSHMenu.Instance.GetCurrentCoinLabel();
        // The label is set back by the reward amount, then each of the COINS_FACEBOOK_REWARD
        // flying coins adds one until the new balance shows.
        int coinAmount = SSHProgressData.Instance.Coins - SSHeroValues.COINS_FACEBOOK_REWARD;
        coinText.text = coinAmount + string.Empty;

        SSHSound.Coin();

        m_facebookReward = false;

        // These coins fly from world origin, not from a level button.
        SSHEffects.Coins(Vector3.zero, SSHMenu.Instance.GetCoinIconPosition(), SSHeroValues.COINS_FACEBOOK_REWARD, 1.0f, () => {
            if(coinText != null)
            {
                coinAmount++;
                coinText.text = coinAmount + string.Empty;
            }
            SSHMenu.Instance.HUD.PlayCoinsTween();
            SSHSound.ButtonBuy();
            SSHSound.CoinHud();
        });
    }

    #endregion

    #region AutoPopup

    private void AutoOpenPopUp(Action endAction = null)
    {
		// A negative MaxTutorialLevelAutoPopUp removes the level cap. Example: cap 10, cleared 4,
		// and last popup at 3 opens level 5's popup and records 4.
		bool beforeMaxTutorialLevel = SSHProgressData.Instance.LastClearedLevel < SSHeroValues.MaxTutorialLevelAutoPopUp || SSHeroValues.MaxTutorialLevelAutoPopUp < 0;
		bool alreadyOpenedPopUp = m_CurrentLevelPopUp == SSHProgressData.Instance.LastClearedLevel;
		bool nextLevelUnlocked = SSHProgressData.Instance.IsLevelUnlocked(SSHProgressData.Instance.LastClearedLevel + 1);

		// When these checks fail, endAction is never invoked here, so the post-match chain does
		// not continue from this event.
		if (beforeMaxTutorialLevel && !alreadyOpenedPopUp)
		{
            if (nextLevelUnlocked)
            {
                LockUI(true);
                // The lock lifts on its own after half a second, independent of the popup.
                Timing.StartUpdateCoroutine(LockUICoroutine(false, 0.5f));
                var nextLevel = FindLevelFromGlobalIndex(SSHProgressData.Instance.LastClearedLevel + 1);
                m_CurrentLevelPopUp = SSHProgressData.Instance.LastClearedLevel;
                nextLevel.OpenLevelPopUp(endAction);
            }
        }

    }

    #endregion

}
