/*
 * Builds the game's popups from prefabs held by AssetReferences.Instance and parents each one
 * under the caller's transform. Generic popups are assembled at runtime: labels, button containers
 * and buttons are instantiated into a "ContainerPrefabs" child, and their text comes from
 * localization keys. Ready-made popups are instantiated, activated and, where they have a GUI
 * component, handed to its Init. Methods with clickable buttons mostly destroy their popup on
 * click after running an optional callback. Popups returned as a GameObject or component are left
 * for the caller to close, and methods that look children up by path depend on the prefab keeping
 * those paths.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupLauncher
{
    #region MESSAGE POPUP
    /// <summary>
    /// Shows a one-button message whose OK click runs buttonAction, if given, and then destroys the
    /// popup. Nothing is returned, so that click is the only way this popup closes.
    /// </summary>
    public static void MessagePopup(Transform parent, string message, Action buttonAction = null)
    {
        // Transform.Find returns null for a path that does not exist, and the GetComponent call on
        // it then throws, so renaming children in the prefab breaks this method.
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpMessage, parent).transform;

        popup.Find("ContainerPrefabs/LabelInfo").GetComponent<Text>().text = message;
        Button b = popup.Find("ContainerPrefabs/ButtonPrincipal").GetComponent<Button>();
        // The callback runs before Destroy, and Unity only removes the object at the end of the
        // frame, so the callback can still read the popup if it needs to.
        b.onClick.AddListener(delegate
        {
            if (buttonAction != null) buttonAction();
            GameObject.Destroy(popup.gameObject);
        });

        // Each button here activates its text-only child before filling its label, and every
        // button built in this class repeats these two steps.
        b.transform.Find("OnlyText").gameObject.SetActive(true);
        b.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_Ok");
    }

    /// <summary>
    /// Same flow as MessagePopup with an added title. The body label and the accept button are not
    /// part of this prefab; they are appended to the container in creation order, label first.
    /// </summary>
    public static void PositiveMessagePopup(Transform parent, string title, string message, Action buttonAction = null)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpPositiveInfo, parent).transform;
        popup.Find("ContainerPrefabs/Header_Base/LabelHeader").GetComponent<Text>().text = title;
        // Instantiate with a parent adds the clone as the parent's last child, which is what fixes
        // the order of label and button.
        Text labelInfo = GameObject.Instantiate(AssetReferences.Instance.LabelInfo, popup.Find("ContainerPrefabs")).GetComponent<Text>();
        Button buttonAccept = GameObject.Instantiate(AssetReferences.Instance.ButtonPrincipal, popup.Find("ContainerPrefabs")).GetComponent<Button>();

        //Label
        labelInfo.text = message;

        //Button Otro
        buttonAccept.onClick.AddListener(delegate
        {
            if (buttonAction != null) buttonAction();
            GameObject.Destroy(popup.gameObject);
        });

        buttonAccept.transform.Find("OnlyText").gameObject.SetActive(true);
        buttonAccept.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_OK");
    }

    /// <summary>
    /// Builds a message label and a button container holding two cloned buttons. Each click runs
    /// its own optional callback and then destroys the popup.
    /// </summary>
    public static void YesNoPopup(Transform parent, string message, Action yesAction = null, Action noAction = null)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpGenericInfo, parent).transform;

        Text labelInfo = GameObject.Instantiate(AssetReferences.Instance.LabelInfo, popup.Find("ContainerPrefabs")).GetComponent<Text>();
        Transform container = GameObject.Instantiate(AssetReferences.Instance.ContainerButtonsH, popup.Find("ContainerPrefabs")).transform;
        Button buttonNo = GameObject.Instantiate(AssetReferences.Instance.ButtonPrincipal, container).GetComponent<Button>();
        Button buttonYes = GameObject.Instantiate(AssetReferences.Instance.ButtonPrincipal, container).GetComponent<Button>();

        //Label
        labelInfo.text = message;

        //Button Yes
        buttonNo.onClick.AddListener(delegate
        {
            if (yesAction != null) yesAction();
            GameObject.Destroy(popup.gameObject);
        });

        //Button No
        buttonYes.onClick.AddListener(delegate
        {
            if (noAction != null) noAction();
            GameObject.Destroy(popup.gameObject);
        });

        buttonNo.transform.Find("OnlyText").gameObject.SetActive(true);
        buttonNo.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_Ok");
        buttonYes.transform.Find("OnlyText").gameObject.SetActive(true);
        buttonYes.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_Cancel");
    }

    #endregion

    #region TEAM SELECTION POPUP

    /// <summary>
    /// Looks up the tutorial team data for this level and builds three team buttons from it. Accept
    /// stays disabled until one is picked. Accepting stores the team, saves progress and closes
    /// this popup, then opens a message popup whose OK grants the coin reward and runs closeAction.
    /// </summary>
    public static void TeamSelectionPopup(Transform parent, int level, Action closeAction = null)
    {
        // Kept if no entry matches level. The loop takes the first entry whose EventLevel equals
        // level, so later duplicates are ignored.
        TutorialConfiguration.TeamSelectionData teamSelectionData = new TutorialConfiguration.TeamSelectionData();
        
        for(int i = 0; i < TutorialConfiguration.Instance.TeamsSelection.Length; i++)
        {
            if(level == TutorialConfiguration.Instance.TeamsSelection[i].EventLevel)
            {
                teamSelectionData = TutorialConfiguration.Instance.TeamsSelection[i];
                break;
            }
        }

        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpTeamSelection, parent).transform;
        popup.Find("ContainerPrefabs/Header_Base/LabelHeader").GetComponent<Text>().text = Localization.Get("K_TeamSelectionTitle");
        popup.Find("ContainerPrefabs/LabelInfo").GetComponent<Text>().text = Localization.Get("K_TeamSelectionDescription");

        // Fixed at three, so the chosen entry needs at least three TeamNames and TeamShirts, both
        // read with the same index i.
        Button[] teamButtons = new Button[3];

        for (int i = 0; i < teamButtons.Length; i++)
        {
            teamButtons[i] = GameObject.Instantiate(AssetReferences.Instance.ButtonTeamSelection, popup.Find("ContainerPrefabs/TeamGroup")).GetComponent<Button>();
            teamButtons[i].transform.Find("LabelTeam").GetComponent<Text>().text = teamSelectionData.TeamNames[i];
            // Shirt strings are used as Resources paths. Resources.Load returns null when nothing
            // is found there, which leaves the Image with no sprite.
            teamButtons[i].transform.Find("ContainerT-ShirtTeam/Flag").GetComponent<Image>().sprite = Resources.Load<Sprite>(teamSelectionData.TeamShirts[i]);
            // Country label and flag come from the entry's single nation, so all three buttons
            // show the same one.
            teamButtons[i].transform.Find("LabelCountry").GetComponent<Text>().text = Localization.Get(teamSelectionData.NationLocalizationKey);
            teamButtons[i].transform.Find("ContainerFlag/Flag").GetComponent<Image>().sprite = Resources.Load<Sprite>(NationsData.GetNationData(teamSelectionData.NationName).ToString());
        }

        Button acceptButton = popup.Find("ContainerPrefabs/ButtonPrincipal").GetComponent<Button>();
        acceptButton.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_Accept");
        acceptButton.transform.Find("OnlyText").gameObject.SetActive(true);
        acceptButton.interactable = false;
        // Captured by the closures below. Accept only becomes interactable after a team button
        // sets this, so the accept handler is reached with a chosen name.
        string selectedTeam = string.Empty;

        for (int i = 0; i < teamButtons.Length; i++)
        {
            // A C# for loop shares one i across all iterations. Closures that captured i directly
            // would all read 3 after the loop and index past the arrays, so each closure gets its
            // own copy.
            int currentValue = i;
            teamButtons[i].onClick.AddListener(delegate
            {
                selectedTeam = teamSelectionData.TeamNames[currentValue];
                for(int i2 = 0; i2 < teamButtons.Length; i2++)
                {
                    // Shows the StateSelected marker only on the clicked button and hides it on
                    // the others. Clicking another team moves the marker and overwrites
                    // selectedTeam.
                    teamButtons[i2].transform.Find("StateSelected").gameObject.SetActive(currentValue == i2);
                }
                acceptButton.interactable = true;
                SSHSound.Button(0.75f);
            });
        }

        acceptButton.onClick.AddListener(delegate
        {
            // The team is added before saving. GetLastPlayerTeam is read after the add, so
            // "$PlayerTeam" in the localized text becomes the team just chosen.
            SSHProgressData.Instance.AddPlayerTeam(selectedTeam);
            SSHProgressData.Instance.PlayfabSaveData();
            string message = Localization.Get("K_JoinTeam");
            message = message.Replace("$PlayerTeam", SSHProgressData.Instance.GetLastPlayerTeam());
            // The coin reward is granted in the message popup's OK callback, not here. The team
            // popup is destroyed right after the message popup is opened.
            PopupLauncher.MessagePopup(parent, message, () =>
            {
                SSHProgressData.Instance.AddCoins(SSHeroValues.COINS_CHOOSE_TEAM_REWARD, PlayfabManager.CoinsGainReason.COINS_CHOOSE_TEAM_REWARD);
                Text coinText = SSHMenu.Instance.GetCurrentCoinLabel();
                // AddCoins has already raised Coins, so subtracting the reward shows the balance
                // before it. If the reward were 50 and the new balance 150, the label would read
                // 100 until the effect callback raises it.
                int coinAmount = SSHProgressData.Instance.Coins - SSHeroValues.COINS_CHOOSE_TEAM_REWARD;
                coinText.text = coinAmount + string.Empty;

                SSHSound.Coin(0.75f);
                //코인 이미지를 위로 굴러가게 만드는 이펙트
                SSHEffects.Coins(parent.GetChild(0).position, SSHMenu.Instance.GetCoinIconPosition(), SSHeroValues.COINS_CHOOSE_TEAM_REWARD, 1, () =>
                {
                    //위에서 코인 추가한거 보이게 해주는 텍스트 추가
                    if (coinText != null)
                    {
                        // Each run of this callback raises the shown figure by one. The null check
                        // uses Unity's overloaded comparison, so a label destroyed before the
                        // effect finishes counts as null and is skipped.
                        coinAmount++;
                        coinText.text = coinAmount + string.Empty;
                    }
                    SSHMenu.Instance.HUD.PlayCoinsTween();

                    SSHSound.ButtonBuy();
                    SSHSound.CoinHud(0.75f);
                });

                // Called as soon as SSHEffects.Coins returns, without waiting for the effect's
                // completion callback above.
                if (closeAction != null)
                    closeAction();
            });
            GameObject.Destroy(popup.gameObject);
        });
    }

    #endregion

    /// <summary>
    /// Shows a fixed "coming soon" popup built from a prefab with its own layout under
    /// "ContainerBase". OK destroys it and then runs closeAction. The destroy takes effect at the
    /// end of the frame, so closeAction still runs normally.
    /// </summary>
    public static void GameFinishedPopup(Transform parent, Action closeAction = null)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpFinalGame, parent).transform;
        popup.Find("ContainerBase/Header_Base/LabelHeader").GetComponent<Text>().text = Localization.Get("K_ComingSoonTitle");

        Text ColdStart = popup.Find("ContainerBase/LabelText").GetComponent<Text>();
        Button buttonNo = popup.Find("ContainerBase/ButtonPrincipal").GetComponent<Button>();

        //labelInfo
        ColdStart.text = Localization.Get("K_ComingSoon");

        //Button No
        buttonNo.onClick.AddListener(delegate
        {
            GameObject.Destroy(popup.gameObject);

            if (closeAction != null)
                closeAction();
        });
        buttonNo.transform.Find("OnlyText").gameObject.SetActive(true);
        buttonNo.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_Ok");

        //ColdStart Characters
        popup.Find("FeatureText/TextCharacthers").GetComponent<Text>().text = Localization.Get("K_NewCharacters");
        //ColdStart Maps
        popup.Find("FeatureText/TextMaps").GetComponent<Text>().text = Localization.Get("K_NewMaps");
        //ColdStart Challenges
        popup.Find("FeatureText/TextChallenges").GetComponent<Text>().text = Localization.Get("K_NewChallenges");

    }

    /// <summary>
    /// Only the accept button writes "PrivacyPolicyAccepted" = 1 to PlayerPrefs and closes the
    /// popup. The link opens the policy page in the browser and leaves the popup open.
    /// </summary>
    public static void PrivacyPolicyPopup(Transform parent)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpGenericInfo, parent).transform;

        Text labelInfo = GameObject.Instantiate(AssetReferences.Instance.LabelInfo, popup.Find("ContainerPrefabs")).GetComponent<Text>();
        Text clickableInfo = GameObject.Instantiate(AssetReferences.Instance.ClickableLabel, popup.Find("ContainerPrefabs")).GetComponent<Text>();
        Button buttonAccept = GameObject.Instantiate(AssetReferences.Instance.ButtonPrincipal, popup.Find("ContainerPrefabs")).GetComponent<Button>();

        //Label
        labelInfo.text = Localization.Get("K_PrivacyPolicyContent");
        clickableInfo.text = Localization.Get("K_PrivacyPolicyLink");

        // GetComponentInChildren searches the clickable label and its children for the Button that
        // receives the link click.
        clickableInfo.GetComponentInChildren<Button>().onClick.AddListener(delegate
        {
            Application.OpenURL("http://games.example/privacy/");
        });

        buttonAccept.onClick.AddListener(delegate
        {
            PlayerPrefs.SetInt("PrivacyPolicyAccepted", 1);
            GameObject.Destroy(popup.gameObject);
        });
        buttonAccept.transform.Find("OnlyText").gameObject.SetActive(true);
        buttonAccept.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_Ok");
    }

    /// <summary>
    /// The accept click opens the store listing on Android and in the editor. The click does not
    /// destroy the popup, so it stays on screen.
    /// </summary>
    public static void DownloadNewVersionPopup(Transform parent)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpGenericInfo, parent).transform;

        Text labelInfo = GameObject.Instantiate(AssetReferences.Instance.LabelInfo, popup.Find("ContainerPrefabs")).GetComponent<Text>();
        Button buttonAccept = GameObject.Instantiate(AssetReferences.Instance.ButtonPrincipal, popup.Find("ContainerPrefabs")).GetComponent<Button>();

        //Label
        labelInfo.text = Localization.Get("K_NewVersionAvailable");

        buttonAccept.onClick.AddListener(delegate
        {
            if (Application.platform == RuntimePlatform.Android || Application.isEditor)
            {
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.soccer.star.ultimate.hero.football.games.manager");
            }
            else
            {
                Application.OpenURL("http://games.example/privacy/");
            }
        });
        buttonAccept.transform.Find("OnlyText").gameObject.SetActive(true);
        buttonAccept.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_Ok");
    }

    /// <summary>
    /// Shows a label and an icon playing its "TryingConnection" state, with no button. The returned
    /// object is the only handle, so the caller must destroy it.
    /// </summary>
    public static GameObject ConnectionLostPopup(Transform parent)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpGenericInfo, parent).transform;
        Text labelInfo = GameObject.Instantiate(AssetReferences.Instance.LabelInfo, popup.Find("ContainerPrefabs")).GetComponent<Text>();
        GameObject internetIcon = GameObject.Instantiate(AssetReferences.Instance.InternetConnection, popup.Find("ContainerPrefabs"));

        labelInfo.text = Localization.Get("K_ConnectionLost");
        internetIcon.transform.Find("Icon").GetComponent<Animator>().Play("TryingConnection");

        SSHSound.ConnectionLostCheckPopup(0.75f);

        return popup.gameObject;
    }

    /// <summary>
    /// Shows a title, the icon in its "LostConnection" state, a second label and an OK button.
    /// onClickAccept is called without a null check, so it must be supplied. The click does not
    /// close the popup, leaving that to the callback or the caller.
    /// </summary>
    public static GameObject ConnectionLostCheckPopup(Transform parent, Action onClickAccept)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpGenericInfo, parent).transform;
        Text labelInfo = GameObject.Instantiate(AssetReferences.Instance.LabelInfo, popup.Find("ContainerPrefabs")).GetComponent<Text>();
        GameObject internetIcon = GameObject.Instantiate(AssetReferences.Instance.InternetConnection, popup.Find("ContainerPrefabs"));


        // Appended after the icon, so this second label comes after it in the container.
        Text labelInfoFinal = GameObject.Instantiate(AssetReferences.Instance.LabelInfo, popup.Find("ContainerPrefabs")).GetComponent<Text>();
        Button buttonAccept = GameObject.Instantiate(AssetReferences.Instance.ButtonPrincipal, popup.Find("ContainerPrefabs")).GetComponent<Button>();

        labelInfo.text = Localization.Get("K_ConnectionLostCheckTitle");

        labelInfoFinal.text = Localization.Get("K_ConnectionLostCheck");
        buttonAccept.transform.Find("OnlyText").gameObject.SetActive(true);
        buttonAccept.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_Ok");
        internetIcon.transform.Find("Icon").GetComponent<Animator>().Play("LostConnection");

        buttonAccept.onClick.AddListener(delegate
        {
            onClickAccept();
        });

        SSHSound.ConnectionLostCheckPopup(0.75f);

        return popup.gameObject;
    }

    /// <summary>
    /// This and the screen popups that follow share one pattern: where applicable, set the
    /// analytics current screen, instantiate the prefab, play its sound and activate it.
    /// SetActive(true) is needed because Instantiate keeps the prefab's own active state.
    /// </summary>
    public static GameObject PlayerProfilePopup(Transform parent)
    {
        DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Statistics);
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PlayerProfilePopup, parent).transform;

        SSHSound.PlayerProfilePopup(0.75f);

        popup.gameObject.SetActive(true);

        return popup.gameObject;
    }

    public static GameObject RankingPopup(Transform parent)
    {
        DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Ranking);
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.RankingPopup, parent).transform;

        SSHSound.PlayerRankingPopup();

        popup.gameObject.SetActive(true);

        return popup.gameObject;
    }

    public static GameObject OthePlayerProfilePopup(Transform parent)
    {
        // Records the Ranking screen, the same value RankingPopup sets.
        DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Ranking);
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.OtherPlayerProfilePopup, parent).transform;

        SSHSound.PlayerRankingPopup();

        popup.gameObject.SetActive(true);

        return popup.gameObject;

    }

    /// <summary>
    /// No analytics screen is set here, and the sound plays before the popup is created.
    /// </summary>
    public static GameObject PopularityCollectPopup(Transform parent)
    {
        SSHSound.PopularityCollectPopup(0.75f);
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopularityRangeCollectPopup, parent).transform;

        popup.gameObject.SetActive(true);

        return popup.gameObject;
    }

    public static GameObject PopularityLostPopup(Transform parent)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopularityLostCollectPopup, parent).transform;

        SSHSound.PopularityLostPopup(0.75f);

        popup.gameObject.SetActive(true);

        return popup.gameObject;
    }

    /// <summary>
    /// The instance is activated before Init, so any Awake or OnEnable on it has already run when
    /// RankUpGUI receives closeAction.
    /// </summary>
    public static GameObject RankUpPopup(Transform parent, Action closeAction)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.RankUpPopup, parent).transform;
        SSHSound.RankUpPopup(0.75f);

        popup.gameObject.SetActive(true);

        popup.GetComponent<RankUpGUI>().Init(closeAction);

        return popup.gameObject;
    }

    public static GameObject PersonalizationShopPopup(Transform parent)
    {
        DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Personalization);
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PersonalizationShopPopup, parent).transform;

        SSHSound.PersonalizationShopPopUp(0.75f);

        popup.gameObject.SetActive(true);

        return popup.gameObject;
    }

    public static GameObject MediaActionsPopup(Transform parent)
    {
        DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.MediaAction);
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.MediaActionsPopup, parent).transform;

        SSHSound.MediaActionsPopup(0.75f);

        popup.gameObject.SetActive(true);

        return popup.gameObject;
    }

    /// <summary>
    /// OnClose is assigned before GoToTab, so the close callback is already in place when the tab
    /// is opened. GetComponentInChildren also searches the popup's own object.
    /// </summary>
    public static GameObject ShopPopup(Transform parent, ShopContent.ShopProduct.ProductType tab, Action closePopupCallback = null)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpStore, parent).transform;
        SSHSound.ShopPopup(0.75f);

        popup.gameObject.SetActive(true);

        ShopGUI shopGUI = popup.GetComponentInChildren<ShopGUI>();
        shopGUI.OnClose = closePopupCallback;
        shopGUI.GoToTab(tab, true);

        return popup.gameObject;
    }

    /// <summary>
    /// Builds the retry popup and shows either a free sticker or the season's retry cost. The retry
    /// click calls retryCallback and does not destroy the popup, so the caller closes it through
    /// the returned object.
    /// </summary>
    public static GameObject ShowRewindPopup(int season, Transform parent, Action retryCallback)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpRewind, parent).transform;

        //Reintentar
        Transform retryContainer = popup.transform.Find("ContainerPrefabs/ButtonRewind").transform;
        Button retryButton = retryContainer.Find("CircleContainer").GetComponent<Button>();

        // RemoveAllListeners clears only listeners added from script, not ones set in the
        // Inspector, so retryCallback is the single script listener.
        retryButton.onClick.RemoveAllListeners();
        retryButton.onClick.AddListener(delegate
        {
            retryCallback();
        });

        retryContainer.Find("RetryInfo").GetComponent<Text>().text = Localization.Get("K_Retry");

        // On a free retry the price block is hidden and the sticker shown. Otherwise the price
        // shows RetryMNG's cost for this season.
        if (LevelManager.Instance.IsFreeRetry())
        {
            retryContainer.transform.Find("PriceRewind").gameObject.SetActive(false);
            retryContainer.transform.Find("FreeSticker").gameObject.SetActive(true);
            retryContainer.transform.Find("FreeSticker/Text").GetComponent<Text>().text = "Free!";
        }
        else
        {
            retryContainer.transform.Find("PriceRewind").gameObject.SetActive(true);
            retryContainer.transform.Find("FreeSticker").gameObject.SetActive(false);
            retryContainer.transform.Find("PriceRewind/LabelValue").GetComponent<Text>().text = RetryMNG.Instance.GetRetryCost(season).ToString();
        }

        return popup.gameObject;
    }

    /// <summary>
    /// Has no button or timer, so it stays until the caller destroys the returned object.
    /// </summary>
    public static GameObject ShowSmallLoadingPopup(Transform parent, string message)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpLoading, parent).transform;
        popup.Find("ContainerPrefabs/LabelInfo").GetComponent<Text>().text = message;
        return popup.gameObject;
    }

    /// <summary>
    /// Closing is handled by AssesmentGUI, which receives closeAction through Init.
    /// </summary>
    public static GameObject ShowAssesmentPopup(Transform parent, Action closeAction = null)
    {
        Transform popup = GameObject.Instantiate(AssetReferences.Instance.PopUpAssesment, parent).transform;
        popup.GetComponent<AssesmentGUI>().Init(closeAction);
        return popup.gameObject;
    }

    /// <summary>
    /// Returns the popup's object; SupportGUI.Init receives the extra info, the assessment
    /// reference and the close callback.
    /// </summary>
    public static GameObject ShowSupportPopup(Transform parent, string additionalInfo, AssesmentGUI assesmentGUIReference, Action closeAction = null)
    {
        SupportGUI support = GameObject.Instantiate(AssetReferences.Instance.PopUpSupport, parent).GetComponent<SupportGUI>();
        support.Init(additionalInfo, assesmentGUIReference, closeAction);
        return support.gameObject;
    }

    /// <summary>
    /// Returns the raw instance; its lifetime belongs entirely to the caller.
    /// </summary>
    public static GameObject LockUIPopUp(Transform parent)
    {
        return GameObject.Instantiate(AssetReferences.Instance.LockUI, parent);
    }

    public static ScreenPrizeGUI ShowScreenPrizePopUp(Transform parent)
    {
        return GameObject.Instantiate(AssetReferences.Instance.ScreenPrize, parent).GetComponent<ScreenPrizeGUI>();
    }

    /// <summary>
    /// Returns the component rather than the GameObject so the caller can keep talking to it after
    /// Init has received the season and callback.
    /// </summary>
    public static SeasonUnlockedMessage ShowUnlockedSeasonMessagePopup(Transform parent, int season, Action buttonAction = null)
    {
        SeasonUnlockedMessage seasonUnlocked = GameObject.Instantiate(AssetReferences.Instance.UnlockedSeasonMessagePopup, parent).GetComponent<SeasonUnlockedMessage>();
        seasonUnlocked.Init(season, buttonAction);
        return seasonUnlocked;
    }

    /// <summary>
    /// Same as above; Init receives the season, the caller's SeasonInfoGUI and both callbacks.
    /// </summary>
    public static BuySeasonGUI ShowBuySeasonPopup(Transform parent, int season, SeasonInfoGUI seasonGUI, Action buttonAction = null, Action buttonCancel = null)
    {
        BuySeasonGUI buySeason = GameObject.Instantiate(AssetReferences.Instance.BuySeasonPopUp, parent).GetComponent<BuySeasonGUI>();
        buySeason.Init(season, seasonGUI, buttonAction, buttonCancel);
        return buySeason;
    }
}
