using System.Collections.Generic;
using UnityEngine;

// The global scene's registry of prefabs, sprites, textures and materials that scripts instantiate or show.
public class AssetReferences : Singleton<AssetReferences>
{
    [Header("Map")]
    public List<GameObject> Seasons;
    public GameObject ProgressionMark;
    public GameObject TopFogClouds;
    public GameObject NotificationMap;
    public GameObject ButtonSettingsContainer;
    public GameObject LoadingPanel;
    public GameObject Loading;
    public GameObject LockUI;

    [Header("Ranks")]
    public Sprite[] avatarFrames;
    public GameObject[] avatarRanges;
    public GameObject[] bigRanges;
    public Sprite[] rankIcons;

    [Header("Popups")]
    public GameObject PopUpMessage;
    public GameObject PopUpPositiveInfo;
    public GameObject PopUpGenericInfo;
    public GameObject PopUpTeamSelection;
    public GameObject PopUpFinalGame;
    public GameObject PopUpStore;
    public GameObject PopUpRewind;
    public GameObject PopUpLoading;
    public GameObject PopUpAssesment;
    public GameObject PopUpSupport;
    public GameObject PlayerProfilePopup;
    public GameObject OtherPlayerProfilePopup;
    public GameObject RankingPopup;
    public GameObject RankUpPopup;
    public GameObject PopularityRangeCollectPopup;
    public GameObject PopularityLostCollectPopup;
    public GameObject PersonalizationShopPopup;
    public GameObject MediaActionsPopup;
    public GameObject ScreenPrize;
    public GameObject UnlockedSeasonMessagePopup;
    public GameObject BuySeasonPopUp;
    public GameObject SettingsScreen;
    public GameObject LevelIntroScreen;
    public GameObject ScoreScreen;
    public GameObject PauseMenu;

    [Header("Popup pieces")]
    public GameObject LabelInfo;
    public GameObject ClickableLabel;
    public GameObject ButtonPrincipal;
    public GameObject ContainerButtonsH;
    public GameObject ButtonTeamSelection;
    public GameObject ButtonFlagNation;
    public GameObject ButtonScoreScreen;
    public GameObject InternetConnection;
    public GameObject ContainerOptionNavigation;
    public GameObject ContainerOptionToggle;
    public GameObject ContainerOptionButton;
    public GameObject RankingSlotPrefab;
    public GameObject SkipMessage;
    public Sprite IconSupport;
    public GameObject[] CharacterAssets;

    [Header("Tutorials")]
    public GameObject Tutorial1;
    public GameObject Tutorial2;
    public GameObject Tutorial3;
    public GameObject Tutorial4;
    public GameObject Tutorial5;
    public GameObject Tutorial6;

    [Header("Effects")]
    public GameObject GoalFX;
    public GameObject PassFX;
    public GameObject OutFX;
    public GameObject GoalkeeperCatchFX;
    public GameObject OffsideFX;
    public GameObject InterceptionFX;
    public GameObject StarParticles;
    public GameObject ConfettiParticles;
    public GameObject EnergyLossParticles;
    public GameObject HeroAgentMark;

    [Header("Match and character art")]
    public Material TeamAShirt;
    public Material TeamBShirt;
    public Texture[] GrassPatterns;
    public Texture CSelectionOutfit;
    public Texture CSelectionOutfitMap;
    public Material IntroShirtName;
    public Material EquipationSelectCharacter;
    public GameObject TextTextureGenerator;

    public GameObject GetCharacterAsset(Level.DialogueCharacter character)
    {
        return CharacterAssets[(int)character];
    }
}
