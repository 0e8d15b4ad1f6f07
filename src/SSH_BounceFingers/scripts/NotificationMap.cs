/*
 * Shows a rewarded-video offer in a map slot and, once the video pays out, credits coins and
 * animates them flying to the coin counter. SpawnNotificationMap creates the prefab, attaches this
 * component and calls SetupPopup, which wires the button to the ad request. The ad's success
 * callback credits the coins and raises a flag. Update picks up that flag on its next run to start
 * the coin animation and destroy the offer. Until then Update keeps firing a call-to-action
 * animation every 1.5 seconds of unscaled time.
 */
using System;
using Facebook.MiniJSON;
using Telvano;
using Telvano.Ads;
using Telvano.Debugging;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NotificationMap : MonoBehaviour
{
    /// <summary>
    /// Seconds of unscaled time between two "CallToAction" animator triggers.
    /// </summary>
    private const float TIME_TO_ACTION_PERIOD = 1.5f;

    private float m_timeStart;

    /// <summary>
    /// Set by the ad success callback and consumed once by Update, so the coin animation starts
    /// from the update loop.
    /// </summary>
    private bool m_launchCoinEffect;

    private int m_season;

    private int m_rewardAmount;

    #region --- SPAWN ---

    public static void SpawnNotificationMap(Transform parent, int season, Action<int> rewardCallback, int callbackParameter)
    {
        // Empties the slot before the new offer is added under it.
        parent.DestroyAllChildren();

        GameObject container = Instantiate(AssetReferences.Instance.NotificationMap, parent);
        container.AddComponent<NotificationMap>().SetupPopup(season, rewardCallback, callbackParameter);
    }

    private void SetupPopup(int season, Action<int> rewardCallback, int callbackParameter)
    {
        m_season = season;
        // The amount comes from a constant, not from the season; the season is only passed on with
        // the coin gain.
        m_rewardAmount = SSHeroValues.COINS_MAP_VIDEO_REWARD;
        transform.Find("ContainerOffer/Base/LabelText").GetComponent<Text>().text = "+" + m_rewardAmount.ToString();
        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SSHMenu.Instance.ShowSmallLoading(Localization.Get("K_LoadingVideo"));

            // The first callback grants the reward, the second reports an interrupted video and
            // the third shows an error; each hides the loading indicator shown just before.
            AdsManager.Instance.RewardedVideo(
                () =>
                {
                    Debugger.Log("HIGHLIGHTS", "NotificationMap - rewarded vid");

                    // Esconde o loading.
                    SSHMenu.Instance.HideSmallLoading();

                    // MUDANÇA: agora coins são individuais... só adicionar coins na conta, ta valendo!
                    // Remove loading temporário e ganha coins, se possível.
                    SSHProgressData.Instance.AddCoins(m_rewardAmount, PlayfabManager.CoinsGainReason.COINS_VIDEO_REWARD_PER_SEASON, m_season);
                    // Trigger efeito do ganho de coins, quando um evento de Update acontecer.
                    LaunchCoinEffect();

                    // DELTA DNA
                    DeltaDnaData.SetCustomAdParameters("VIDEO_REWARD", "ad_map", true, m_rewardAmount);
                    Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.customADSuccess);

                    StopAllCoroutines();

                    AdsManager.Instance.PreloadRewardedVideo();

                    // The caller gets back the parameter given at spawn; SeasonGUI passes the
                    // reward's global level index here.
                    if (rewardCallback != null)
                    {
                        rewardCallback(callbackParameter);
                    }
                },
                () =>
                {
                    // Esconde o loading.
                    SSHMenu.Instance.HideSmallLoading();

                    // DELTA DNA
                    DeltaDnaData.SetCustomAdParameters("VIDEO_REWARD", "ad_map", true, m_rewardAmount);
                    Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.customADInterrupt);
                },
                () =>
                {
                    PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Popup01, Localization.Get("K_RewardedVideoError"), null);

                    // Esconde o loading.
                    SSHMenu.Instance.HideSmallLoading();
                    // The error bubble goes to the match UI while the "MatchArt" scene is loaded,
                    // otherwise to the map UI.
                    if (SceneManager.GetSceneByName("MatchArt").isLoaded)
                    {
                        PopupLauncher.MessagePopup(MatchUI.Bubble03, Localization.Get("K_RewardedVideoError"), null);
                    }
                    else
                    {
                        PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Bubble03, Localization.Get("K_RewardedVideoError"), null);
                    }

                    // DELTA DNA
                    DeltaDnaData.SetCustomAdParameters("VIDEO_REWARD", "ad_map", true, m_rewardAmount);
                    Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.customADFail);
                });
        });
        // Starts the call-to-action timer, so the first trigger comes 1.5 seconds after setup.
        m_timeStart = Time.unscaledTime;
    }

    #endregion

    #region --- ANIMATE COINS ---

    private void LaunchCoinEffect()
    {
        m_launchCoinEffect = true;
    }

    private void Update()
    {
        // Resetting m_timeStart makes this repeat: a setup at 10.0 triggers just after 11.5, then
        // just after 13.0, and so on.
        if (m_timeStart + TIME_TO_ACTION_PERIOD < Time.unscaledTime)
        {
            GetComponent<Animator>().SetTrigger("CallToAction");
            m_timeStart = Time.unscaledTime;
        }

        if (m_launchCoinEffect)
        {
            m_launchCoinEffect = false;

            // AddCoins has already run, so the balance includes the reward; the label is rolled
            // back and rises as coins land. Example: a reward of 50 and a balance of 1050 set the
            // label to 1000, and each callback adds 50 / 50 = 1.
            int coinsAmount = SSHProgressData.Instance.Coins - m_rewardAmount;
            Text coinsText = SSHMenu.Instance.GetCurrentCoinLabel();

            coinsText.text = coinsAmount.ToString();

            int flyingCoins = m_rewardAmount;

            SSHEffects.Coins(this.transform.position, SSHMenu.Instance.GetCoinIconPosition(), flyingCoins, 1.0f,
                () =>
                {
                    coinsAmount += m_rewardAmount / flyingCoins;
                    coinsText.text = coinsAmount.ToString();
                    SSHMenu.Instance.HUD.PlayCoinsTween();
                    SSHSound.CoinHud();
                });

            // The offer is destroyed right after starting the effect; the label and running total
            // used by the callback are locals captured by the lambda.
            Destroy(this.gameObject);
        }
    }

    #endregion
}
