/*
 * Shows how long until the popularity reward can be collected, and switches a collect button
 * between two modes. OnEnable subscribes to three SSHPopularityMNG events and syncs once. Time
 * updates redraw the hh:mm:ss label, and every event recomputes the button mode from the pending
 * currency. In collect mode the tweens play and a click starts the server collect; otherwise the
 * tweens rewind and a click opens an info popup. A successful collect consumes media actions,
 * refreshes the reward and inventory, then flies like icons into the HUD counter while the label
 * counts up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LikesCollectingCountdown : MonoBehaviour
{
    #region Fiels
    [SerializeField]
    private Text m_timeCounter;

    [SerializeField]
    private Button m_collectButton;

    [SerializeField]
    private GameObject m_counter;

    [SerializeField]
    private GameObject m_onIcon;

    private GameObject m_loadingPanel = null;
    #endregion  

    #region Methods

    void TimeToCollectUpdated(float remainingSeconds)
    {
        // The seconds are truncated to int and TimeSpan splits them, e.g. 3725 gives 01:02:05.
        // Hours is only the hour part, so 90000 seconds (1 day 1 hour) shows 01:00:00.
        TimeSpan ts = new TimeSpan(0, 0, (int)remainingSeconds);
        if (m_timeCounter != null)
            m_timeCounter.text = ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") +
                ":" + ts.Seconds.ToString("00");

        // The button is on whenever earned currency is pending, whatever the time says; the
        // remaining time is passed only so the counter can be shown while it is off.
        SwitchCollectButton(SSHPopularityMNG.Instance.CurrentPopularityReward.TotalCurrencyEarn > 0, remainingSeconds);

    }

    void OnRewardAvailable()
    {
        // No remaining time is passed, so the counter is hidden.
        SwitchCollectButton(true);
    }

    void OnRewardUpdated()
    {
        SwitchCollectButton(SSHPopularityMNG.Instance.CurrentPopularityReward.TotalCurrencyEarn > 0);
    }

    void SwitchCollectButton(bool switchOn, float? remaining = null)
    {
        if (m_collectButton == null)
            return;

        // The counter shows only when the button is off and a positive remaining time was given;
        // calls that pass no time always hide it.
        m_counter.SetActive(!switchOn && remaining.HasValue && remaining.Value > 0f);
        m_onIcon.SetActive(switchOn);

        // Collects every tween on both child objects; these child paths must exist under this
        // transform.
        List<Telvano.RTween.RTweenBase> components = new List<Telvano.RTween.RTweenBase>();
        components.AddRange(transform.Find("Button/Waves").GetComponents<Telvano.RTween.RTweenBase>());
        components.AddRange(transform.Find("Button/IconContainer").GetComponents<Telvano.RTween.RTweenBase>());

        foreach (Telvano.RTween.RTweenBase rt in components)
        {
            if (switchOn)
                rt.Play(false);
            else
            {
                // Stop then GoTo(0) leaves each tween at its start pose rather than frozen
                // mid-animation.
                rt.Stop();
                rt.GoTo(0);
            }
        }

        if (switchOn)
        {
            // Clearing first keeps exactly one click handler, however often the mode is switched.
            m_collectButton.onClick.RemoveAllListeners();
            m_collectButton.onClick.AddListener(OnCollectButton);
        }
        else
        {
            m_collectButton.onClick.RemoveAllListeners();
            m_collectButton.onClick.AddListener(ShowInfoPopUp);
        }
    }

    void ShowInfoPopUp()
    {
        PopupLauncher.MessagePopup(SSHMenu.Instance.MapUI.Popup01, Localization.Get("K_LikesCollecting_Info"), null);
    }

    void OnCollectButton()
    {
        // Kept in a field so that both the success and the error callbacks can destroy it.
        m_loadingPanel = Instantiate(AssetReferences.Instance.LoadingPanel, SSHMenu.Instance.MapUI.Popup02);

        PlayfabManager.Instance.CollectPopularityCurrency((result) =>
        {
            // The steps run in order: consume actions, then refresh the reward, and only inside
            // that callback fetch inventory, drop the panel and animate.
            SSHPopularityMNG.Instance.ConsumeMediaActions();

            // update our asap currency an after that -> refresh inventory and remaining time again
            SSHPopularityMNG.Instance.UpdateReward(() =>
            {
                InventoryAndCatalogMNG.Instance.FetchInventory(null);
                Destroy(m_loadingPanel);
                SpawnLikes(result.TotalCurrencyEarn);
            });

        }, () =>
        {
            Destroy(m_loadingPanel); // on error we destroy loading panel
        });
    }
    #endregion

    #region Life_cycle
    void OnEnable()
    {
        SSHPopularityMNG.Instance.OnRemainingTimeUpdated += TimeToCollectUpdated;
        SSHPopularityMNG.Instance.OnUpdateRewardFinished += OnRewardUpdated;
        SSHPopularityMNG.Instance.OnRewardAvailable += OnRewardAvailable;
        // Syncs the label and button at once instead of waiting for the next manager event.
        TimeToCollectUpdated(SSHPopularityMNG.Instance.PopularityCollectRemainingSeconds);

        OnRewardUpdated();
    }

    void OnDisable()
    {
        // Instance is checked because the manager may already be null here, e.g. during teardown.
        if (SSHPopularityMNG.Instance != null)
        {
            SSHPopularityMNG.Instance.OnRemainingTimeUpdated -= TimeToCollectUpdated;
            SSHPopularityMNG.Instance.OnUpdateRewardFinished -= OnRewardUpdated;
            SSHPopularityMNG.Instance.OnRewardAvailable -= OnRewardAvailable;
        }
    }

    private void OnDestroy()
    {
        if (SSHPopularityMNG.Instance != null)
        {
            // Removing a handler that is no longer subscribed does nothing, so repeating the
            // OnDisable removals here is harmless.
            SSHPopularityMNG.Instance.OnRemainingTimeUpdated -= TimeToCollectUpdated;
            SSHPopularityMNG.Instance.OnUpdateRewardFinished -= OnRewardUpdated;
            SSHPopularityMNG.Instance.OnRewardAvailable -= OnRewardAvailable;
        }
    }

    void SpawnLikes(int amount)
    {
        // Maps the collected amount from 100–1000 onto 10–30 icons, clamped: 100 or less gives 10,
        // 1000 or more gives 30, and the cast truncates.
        int flyingLikes = (int)Telvano.RMath.RemapClamped(amount, 100f, 1000f, 10f, 30f);
        // Captured before the animation, so the label counts up from the old total.
        int likesBefore = SSHProgressData.Instance.PopularityCurrency;
        int likesAmount = likesBefore;
        Text coinText = SSHMenu.Instance.GetCurrentPopularityCurrencyLabel();

        SSHEffects.Likes(
            transform.position,
            SSHMenu.Instance.GetPopularityCurrencyIconPosition(),
            flyingLikes,
            1,
            () => {
            if (coinText != null)
            {
                // Each callback adds amount / flyingLikes (integer division), capped at the final
                // total; with 550 likes and 20 icons the step is 27.
                likesAmount = Mathf.Min(likesAmount + (amount / flyingLikes), likesBefore + amount);

                // The label snaps to the exact total when one more step would reach it: after 20
                // steps it shows 540, 540+27 ≥ 550, so it shows 550 and forces a currency sync.
                if (likesAmount + (amount / flyingLikes) >= likesBefore + amount)
                {
                    likesAmount = likesBefore + amount;
                    SSHProgressData.Instance.ForceCurrencySync();
                }
                coinText.text = likesAmount.ToString();
                SSHMenu.Instance.HUD.PlayLikesTween();
            }

            // The sounds play on every callback, even when there is no label.
            SSHSound.ButtonBuy();
            SSHSound.LikesHud(0.75f);
        });
    }
    #endregion
}
