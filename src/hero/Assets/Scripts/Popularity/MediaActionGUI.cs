/*
 * Controls the collect popup for the popularity reward. The collect button and label are enabled
 * when under a second remains or currency is pending. The info text switches between the label's
 * authored text and a ready text. The handlers are added in Awake and removed in OnDestroy, and
 * consuming media actions closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MediaActionGUI : MonoBehaviour
{
    [SerializeField]
    private GameObject collectLabel;
    [SerializeField]
    private Text infoStateLabel;
    [SerializeField]
    private Button collectButton;

    private string defaultInfoState;
    private string waitingInfoState;
    /// <summary>
    /// Set in OnDestroy and sent with the crash log, to show whether a time update arrived during
    /// destruction.
    /// </summary>
    private bool debugIsGoingToDestroy = false;

    private void Awake()
    {
        SSHPopularityMNG.Instance.OnRemainingTimeUpdated += TimeToCollectUpdated;
        SSHPopularityMNG.Instance.OnConsumedMediaActions += ReloadPopup;
    }

    void Start()
    {
        // Captured before anything changes the label, so the authored text can be restored.
        defaultInfoState = infoStateLabel.text;
        waitingInfoState = Localization.Get("K_Finances_SocialAction_Likes_TitleReady");

        UpdateInfoLabel(SSHPopularityMNG.Instance.CurrentPopularityReward.TotalCurrencyEarn > 0);
    }

    void TimeToCollectUpdated(float remainingSeconds)
    {
        try
        {
            // Enabled when less than one second remains, e.g. 0.6, or when currency is already
            // pending.
            bool enable = remainingSeconds < 1.0f || SSHPopularityMNG.Instance.CurrentPopularityReward.TotalCurrencyEarn > 0;

            if (collectButton != null)
            {
                collectButton.interactable = enable;
                if (collectLabel != null)
                    collectLabel.SetActive(enable);
            }
        }
        catch (NullReferenceException nullE)
        {
            // The exception is logged with the button and the destroy flag instead of being
            // rethrown.
            SSHeroCrashlytics.Log(nullE, "[Excepcion en MediaActionGUI TimeToCollectUpdated]: \n: \n", new object[] { collectButton, debugIsGoingToDestroy });
        }

    }

    void UpdateInfoLabel(bool rewardWaiting)
    {
        collectButton.interactable = rewardWaiting;
        collectLabel.SetActive(rewardWaiting);
        infoStateLabel.text = (rewardWaiting) ? waitingInfoState : defaultInfoState;
    }

    public void OnCloseButton()
    {
        SSHSound.Button(0.5f);
        DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Map);
        // The screen is set back to Map before destroying; OnDestroy then removes the handlers.
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        debugIsGoingToDestroy = true;
        SSHPopularityMNG.Instance.OnConsumedMediaActions -= ReloadPopup;
        SSHPopularityMNG.Instance.OnRemainingTimeUpdated -= TimeToCollectUpdated;
    }

    /// <summary>
    /// Raised after media actions are consumed; it only destroys the popup.
    /// </summary>
    void ReloadPopup()
    {
        Destroy(gameObject);
    }
}
