/*
 * Drives a season's header on the map, which shows one of three panels. The normal panel is for an
 * unlocked season, the unlock panel for a season whose previous season is finished, and the lock
 * panel for every other case. Setup must run first: it stores the season, wires the unlock button,
 * finds the panels and registers end-of-tween listeners, then calls UpdateUI. UpdateUI picks the
 * panel from saved progress and snaps tweens to their final values, while the Play methods animate
 * the changes. UnlockSeason records the unlock locally and then through PlayFab.
 */
using Telvano;
using Telvano.RTween;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SeasonInfoGUI : MonoBehaviour
{
    #region INSPECTOR

    [Header("Season Lock")]
    public RTweenBase TransitionTween; // de Season Lock para Season Unlock

    [Header("Season Unlock")]
    public RTweenUIScale SeasonUnlockTweenScale;
    public RTweenUIImageColor SeasonUnlockTweenColor;
    /// <summary>
    /// Loops on the lock icon while the season waits to be unlocked; UpdateUI stops it once the
    /// season is open.
    /// </summary>
    public RTweenRotationQuaternion SeasonUnlockLockLoop;

    [Header("Season Normal")]
    public RTweenRotationQuaternion SeasonUnlockLockOpenRot;
    public RTweenUIScale SeasonUnlockLockOpenScale;
    public RTweenUIImageColor SeasonUnlockLockOpenAlpha;
    public RTweenUIPosition SeasonUnlockLockOpenPos;

    public RTweenUIScale SeasonNormalTweenScale;
    public RTweenUIScale SeasonNormalLabelTweenScale;
    public RTweenUIImageColor SeasonNormalTweenColor;
    public RTweenUITextColor SeasonNormalLabelTweenColor;

    #endregion

    private int m_season;

    private GameObject m_seasonLock;
    private GameObject m_seasonUnlock;
    private GameObject m_seasonNormal;

    private GameObject m_seasonNormalLabel;

    /// <summary>
    /// Shows the star requirement in the lock panel; counter 2 shows it on the unlock button.
    /// </summary>
    private Text m_seasonStarsCounter1;
    private Text m_seasonStarsCounter2;

    private void Awake()
    {
        // Registers this component for the localize event.
        SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnLocalize, this);
    }

    public void Setup(int season)
    {
        Telvano.Debugging.Debugger.Log("HIGHLIGHTS", "<color=yellow>SeasonInfo SETUP</color>");
        this.m_season = season;

        Button uiButton = transform.Find("SeasonUnlock/Button").GetComponent<Button>();
        uiButton.onClick.AddListener(() =>
        {
            // Example: if STARS_NEEDED_PER_SEASON were 30, season 2 would open directly at 60
            // stars; with fewer stars the buy popup is shown.
            if (SSHProgressData.Instance.GetTotalStars() >= (SSHeroValues.STARS_NEEDED_PER_SEASON * m_season))
            {
                UnlockSeason();
                SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.SEASON_UNLOCK);
                SSHMenu.Instance.MapUI.PostMatch();
            }
            else
            {
                // Only the first popup action is given, and it queues the season-unlock post-match
                // event.
                LaunchSeasonUnlockPopup(() =>
                {
                    SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.SEASON_UNLOCK);
                    SSHMenu.Instance.MapUI.PostMatch();
                });
            };


        });

        // Chapter numbers start at 1, so season 0 reads as chapter 1.
        transform.Find("SeasonNormal/LabelSeason").GetComponent<Text>().text = Localization.Get("K_Chapter") + " " + (m_season + 1);
        transform.Find("SeasonLock/LabelSeason").GetComponent<Text>().text = Localization.Get("K_Chapter") + " " + (m_season + 1);
        transform.Find("SeasonUnlock/Button/LabelSeason").GetComponent<Text>().text = Localization.Get("K_Chapter") + " " + (m_season + 1);

        m_seasonLock = transform.Find("SeasonLock").gameObject;
        m_seasonUnlock = transform.Find("SeasonUnlock").gameObject;
        m_seasonNormal = transform.Find("SeasonNormal").gameObject;
        m_seasonNormalLabel = transform.Find("SeasonNormal/LabelSeason").gameObject;

        m_seasonStarsCounter1 = m_seasonLock.transform.Find("SeasonStarsCounter").GetComponent<Text>();
        m_seasonStarsCounter2 = m_seasonUnlock.transform.Find("Button/SeasonStarsCounter").GetComponent<Text>();

        TransitionTween.OnEndReached.RemoveAllListeners();
        // When the lock-to-unlock transition ends, the lock panel hides and the lock loop starts.
        TransitionTween.OnEndReached.AddListener(() =>
        {
            m_seasonLock.SetActive(false);
            SeasonUnlockLockLoop.Play(false);
        });

        SeasonNormalTweenScale.OnEndReached.RemoveAllListeners();
        // Hides the unlock panel once the normal panel's scale tween ends; PlayUnlockedSeason
        // replaces this listener.
        SeasonNormalTweenScale.OnEndReached.AddListener(() =>
        {
            m_seasonUnlock.SetActive(false);
        });

        this.UpdateUI();
    }

    public void UnlockSeason()
    {
        // An already unlocked season is left alone, so a repeated call sends nothing.
        if (!SSHProgressData.Instance.IsSeasonUnlocked(m_season))
        {
            // The local flag is set before the server call answers.
            SSHProgressData.Instance.SetSeasonUnlocked(m_season);

            // Save new season unlock in playfab.
            PlayfabManager.Instance.UnlockNewSeason(m_season, () =>
            {
                DeltaDnaData.SaveSeasonUnlockParameter("new_season");
                Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.unlock_season);
                SSHProgressData.Instance.PlayfabSaveData();
            }, () =>
            {
                SSHProgressData.Instance.CloudLoad();
                SSHProgressData.Instance.ForceCurrencySync();
            });
        }
    }

    public void UpdateUI()
    {
        // Mostra a season normal se ela esta aberta.
        if (SSHProgressData.Instance.IsSeasonUnlocked(m_season))
        {
            m_seasonNormal.SetActive(true);
            m_seasonUnlock.SetActive(false);
            m_seasonLock.SetActive(false);

            SeasonUnlockLockLoop.Stop();
            // The season is already open, so each opening tween's final value is applied directly
            // instead of being played.
            SeasonUnlockLockOpenRot.gameObject.transform.rotation = Quaternion.Euler(SeasonUnlockLockOpenRot.To);
            SeasonUnlockLockOpenAlpha.gameObject.GetComponent<Image>().color = SeasonUnlockLockOpenAlpha.To;
            SeasonUnlockLockOpenScale.gameObject.transform.localScale = SeasonUnlockLockOpenScale.To;
            SeasonUnlockLockOpenPos.gameObject.transform.localPosition = SeasonUnlockLockOpenPos.To;

            SeasonNormalTweenScale.gameObject.transform.localScale = SeasonNormalTweenScale.To;
            SeasonNormalTweenColor.gameObject.GetComponent<Image>().color = SeasonNormalTweenColor.To;

            SeasonNormalLabelTweenScale.gameObject.transform.localScale = SeasonNormalLabelTweenScale.To;
            SeasonNormalLabelTweenColor.gameObject.GetComponent<Text>().color = SeasonNormalLabelTweenColor.To;
        }
        // mostra a season para voce destravar se a anterior esta completa.
        else if (SSHProgressData.Instance.IsLevelCleared(SSHeroValues.LEVELS_PER_SEASON * m_season - 1))
        {
            // The index LEVELS_PER_SEASON × season − 1 is the last level of the previous season:
            // with 20 levels per season, season 3 checks level 59.
            m_seasonNormal.SetActive(false);
            m_seasonUnlock.SetActive(true);
            m_seasonLock.SetActive(false);

            // Shows the unlock panel at its final scale and color, then runs the lock loop.
            m_seasonUnlock.gameObject.transform.localScale = SeasonUnlockTweenScale.To;
            SeasonUnlockTweenColor.gameObject.GetComponent<Image>().color = SeasonUnlockTweenColor.To;
            SeasonUnlockLockLoop.Play(false);
        }
        // Locked - mostra que a temporada inteira deve ser desbloqueada pagando com star.
        else
        {
            m_seasonNormal.SetActive(false);
            m_seasonUnlock.SetActive(false);
            m_seasonLock.SetActive(true);
        }

        this.UpdateSeasonInfo();
    }

    public void UpdateSeasonInfo()
    {
        // The required stars grow linearly with the season index, so season 0 shows 0.
        m_seasonStarsCounter1.text = (SSHeroValues.STARS_NEEDED_PER_SEASON * m_season).ToString();
        m_seasonStarsCounter2.text = (SSHeroValues.STARS_NEEDED_PER_SEASON * m_season).ToString();
        this.Localize();
    }

    public void PlayWaitToUnlockSeason()
    {
        m_seasonNormal.SetActive(false);
        m_seasonUnlock.SetActive(true);

        // Resets scale and color to their start values so the animation plays from the beginning.
        m_seasonUnlock.gameObject.transform.localScale = SeasonUnlockTweenScale.From;
        SeasonUnlockTweenColor.gameObject.GetComponent<Image>().color = SeasonUnlockTweenColor.From;

        SeasonUnlockTweenScale.Play(false);
        // The listener added in Setup hides the lock panel and starts the lock loop when this
        // tween ends.
        TransitionTween.Play(false);
        SeasonUnlockTweenColor.Play(false);
    }

    public void PlayLockedSeason()
    {
        m_seasonNormal.SetActive(false);
        m_seasonUnlock.SetActive(false);
        m_seasonLock.SetActive(true);
    }

    public void PlayUnlockedSeason(Action endAction = null)
    {
        // activeInHierarchy is also false when a parent is inactive. If the unlock panel is not
        // showing, the wait animation plays first and this method runs again when the transition
        // ends.
        if (!m_seasonUnlock.activeInHierarchy)
        {
            TransitionTween.OnEndReached.AddListener(() =>
            {
                PlayUnlockedSeason(endAction);
            });
            PlayWaitToUnlockSeason();
            return;
        }

        m_seasonNormal.SetActive(true);
        m_seasonLock.SetActive(false);

        // The normal panel and its label start from their initial scales.
        m_seasonNormal.gameObject.transform.localScale = SeasonNormalTweenScale.From;
        m_seasonNormalLabel.gameObject.transform.localScale = SeasonNormalLabelTweenScale.From;

        SeasonUnlockLockOpenRot.Play(false);
        SeasonUnlockLockOpenScale.Play(false);
        SeasonUnlockLockOpenAlpha.Play(false);
        SeasonUnlockLockOpenPos.Play(false);

        // Replaces the Setup listener with one that also calls endAction after hiding the unlock
        // panel.
        SeasonNormalTweenScale.OnEndReached.RemoveAllListeners();
        SeasonNormalTweenScale.OnEndReached.AddListener(() =>
        {
            m_seasonUnlock.SetActive(false);
            if (endAction != null)
            {
                endAction();
            }
        });

        SeasonNormalTweenScale.Play(false);
        SeasonNormalTweenColor.Play(false);
        SeasonNormalLabelTweenScale.Play(false);
        SeasonNormalLabelTweenColor.Play(false);
    }

    public void LaunchSeasonUnlockPopup(Action buySeasonAction = null, Action cancelAction = null)
    {
        // The popup receives this component along with both actions.
        PopupLauncher.ShowBuySeasonPopup(SSHMenu.Instance.MapUI.Popup02, m_season, this, buySeasonAction, cancelAction);
    }

    /// <summary>
    /// Rebuilds the three chapter labels in the current language, with the same text Setup writes.
    /// </summary>
    void Localize()
    {
        transform.Find("SeasonNormal/LabelSeason").GetComponent<Text>().text = Localization.Get("K_Chapter") + " " + (m_season + 1);
        transform.Find("SeasonLock/LabelSeason").GetComponent<Text>().text = Localization.Get("K_Chapter") + " " + (m_season + 1);
        transform.Find("SeasonUnlock/Button/LabelSeason").GetComponent<Text>().text = Localization.Get("K_Chapter") + " " + (m_season + 1);
    }
}
