/*
 * Wraps a full-screen loading overlay found under a canvas, plus one optional small loading popup.
 * Show turns the overlay on, can start an unscaled-time timeout that hides it again, and records
 * an FTUE landmark for launched levels 1 to 3. The Hide overloads turn it off at once, after a
 * delay, or after some frames. Only the timeout started by Show is tracked, so an immediate Hide
 * can cancel it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MEC;

public class LoadingGUI
{
    private Transform m_loadingTransform;
    private GameObject m_loadingScreen;
    private GameObject m_smallLoadingScreen;
    private Text m_loadingText;
    /// <summary>
    /// Holds only Show's timeout; the delayed hides started by Hide(float) and Hide(int) are not
    /// stored and cannot be cancelled.
    /// </summary>
    private IEnumerator<float> m_maxTimeCoroutine;

    public LoadingGUI(Canvas canvas)
    {
        // Needs a child named LoadingGUI holding LoadingScreen and LoadingScreen/Text.
        m_loadingTransform = canvas.transform.Find("LoadingGUI");
        m_loadingScreen = m_loadingTransform.Find("LoadingScreen").gameObject;
        m_loadingText = m_loadingTransform.Find("LoadingScreen/Text").GetComponent<Text>();
    }

    public bool IsLoading{ get{ return m_loadingScreen.activeInHierarchy; }}

    public void Show(float maxTime = 0.0f, bool ftue = false)
    {
        m_loadingScreen.SetActive(true);
        // A maxTime of zero or less means no timeout; a second timed Show replaces the stored
        // handle, and the earlier timeout keeps running.
        if (maxTime > 0.0f)
            m_maxTimeCoroutine = Timing.StartUpdateCoroutine(HideAfterTime(maxTime));
        m_loadingText.text = Localization.Get("K_Loading") + "...";

        if (ftue)
        {
            // Only launched level indices 1, 2 and 3 record a landmark.
            if (LevelManager.Instance.GetLaunchedLevelIndex() == 1) SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Start_Loading_1);
            else if (LevelManager.Instance.GetLaunchedLevelIndex() == 2) SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Start_Loading_2);
            else if (LevelManager.Instance.GetLaunchedLevelIndex() == 3) SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Start_Loading_3);
        }
    }

    public void Hide()
    {
        m_loadingScreen.SetActive(false);
        
        // Kills any pending timeout so it cannot hide a screen that is shown again later.
        if (m_maxTimeCoroutine != null)
            Timing.KillCoroutine(m_maxTimeCoroutine);
    }

    public void Hide(float delay)
    {
        Timing.StartUpdateCoroutine(HideAfterTime(delay));
    }

    public void Hide(int framesToWait)
    {
        Timing.StartUpdateCoroutine(HideAfterFrames(framesToWait));
    }

    public void ShowSmallLoading(string message, Transform parent)
    {
        // Replaces any earlier small popup, so at most one is kept.
        if (m_smallLoadingScreen != null)
            GameObject.Destroy(m_smallLoadingScreen);

        m_smallLoadingScreen = PopupLauncher.ShowSmallLoadingPopup(parent, message);
    }

    public void HideSmallLoading()
    {
        GameObject.Destroy(m_smallLoadingScreen);
    }

    private IEnumerator<float> HideAfterTime(float time)
    {
        // Uses unscaled seconds, so the timeout still runs when Time.timeScale is 0.
        yield return Timing.WaitForUnscaledSeconds(time);
        Hide();
    }

    private IEnumerator<float> HideAfterFrames(int frames)
    {
        // Each yield waits one frame; with frames at zero or below, no frame is waited before
        // hiding.
        for (int i = 0; i < frames; ++i)
            yield return 0;
        Hide();
    }
}
