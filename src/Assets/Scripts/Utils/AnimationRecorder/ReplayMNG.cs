using System;
using System.Collections;
using System.Collections.Generic;
using Telvano.TimeManagement;
using UnityEngine;

// Records the play from its save point, rewinds it for a retry and replays a goal.
public class ReplayMNG : MonoBehaviour
{
    public enum ReplayMode
    {
        NORMAL,
        NO_ACTIONPOINT
    }

    private const float RETRY_TIMEOUT = 5f;

    private static ReplayMNG s_instance;

    // The match's manager (its Awake takes the place); objects leaving with the match still reach the old one, so none is made
    // then to outlive the match.
    public static ReplayMNG Instance
    {
        get
        {
            if (ReferenceEquals(s_instance, null))
            {
                s_instance = FindObjectOfType<ReplayMNG>();
                if (s_instance == null)
                {
                    s_instance = new GameObject("ReplayMNG").AddComponent<ReplayMNG>();
                }
            }
            return s_instance;
        }
    }

    public Action<int> OnStartRecordingAllCallback;
    public Action OnStopRecordingAllCallback;
    public Action<bool, float> OnPlayAllCallback;
    public Action OnStopPlaybackCallback;
    public Action OnSaveStateAllCallback;
    public Action OnRestoreStateAllCallback;

    public List<float> recordedDeltaTime = new List<float>();

    public float MaxReplayTime { get; set; }
    public float SavedMaxReplayTime { get; set; }
    public bool Playing { get; set; }

    // The retry window after a fail is open, or its rewind is running.
    public bool ReplayOn { get; private set; }
    public bool CurrentlyRecording { get; private set; }

    private bool m_enabled = true;
    private float m_recordStart;
    private float m_recordedTime;
    private float m_retryTimeLeft;
    private bool m_retryPaused;
    private int m_playingObjects;

    void Awake()
    {
        s_instance = this;
        SCEvents.Subscribe(SCEvents.SCEventTypes.PlaySequenceFailed, OnSequenceFailed);
    }

    void OnDestroy()
    {
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.PlaySequenceFailed, OnSequenceFailed);
    }

    void Update()
    {
        if (CurrentlyRecording)
        {
            recordedDeltaTime.Add(Time.deltaTime);
        }

        if (m_retryTimeLeft > 0f && !m_retryPaused)
        {
            m_retryTimeLeft -= Time.unscaledDeltaTime;
            if (m_retryTimeLeft <= 0f)
            {
                CancelRetry();
            }
        }
    }

    public void EnableReplay()
    {
        m_enabled = true;
    }

    public void DisableReplay()
    {
        m_enabled = false;
    }

    public void OnSequenceLoaded()
    {
        Playing = false;
        ReplayOn = false;
        CurrentlyRecording = false;
        m_retryTimeLeft = 0f;
        m_playingObjects = 0;
        recordedDeltaTime.Clear();
    }

    // The play reached the point a retry goes back to (the time stop before a swipe, a minigame start).
    public void OnSaveStatePointReached(ReplayMode mode)
    {
        OnSaveStateAllCallback?.Invoke();
    }

    public void StartRecordingAll()
    {
        if (CurrentlyRecording)
        {
            return;
        }
        CurrentlyRecording = true;
        m_recordStart = Time.time;
        recordedDeltaTime.Clear();
        OnStartRecordingAllCallback?.Invoke(0);
    }

    public void StopRecordingAll()
    {
        if (!CurrentlyRecording)
        {
            return;
        }
        CurrentlyRecording = false;
        m_recordedTime = Time.time - m_recordStart;
        OnStopRecordingAllCallback?.Invoke();
    }

    // A goal: the recorded play runs forward once, then GoalReplayFinished.
    public void GoalScored()
    {
        StopRecordingAll();
        Play(true, 1f);
    }

    // A fail opens the retry window (ReplayTimeStart); without replays the sequence ends on the next frame, after every listener of the fail.
    private void OnSequenceFailed()
    {
        StopRecordingAll();
        if (!m_enabled || SequenceMNG.Instance.Autoplay)
        {
            StartCoroutine(EndSequenceNextFrame());
            return;
        }
        ReplayOn = true;
        m_retryPaused = false;
        m_retryTimeLeft = RETRY_TIMEOUT;
        SCEvents.Notify(SCEvents.SCEventTypes.ReplayTimeStart);
    }

    private IEnumerator EndSequenceNextFrame()
    {
        yield return null;
        SequenceMNG.Instance.EndSequence();
    }

    public float GetNormalizedRemainingTimeout()
    {
        return Mathf.Clamp01(m_retryTimeLeft / RETRY_TIMEOUT);
    }

    public void PauseRetryTimeout()
    {
        m_retryPaused = true;
    }

    public void ResumeRetryTimeOut()
    {
        m_retryPaused = false;
    }

    public void ResetRetryTimeOut()
    {
        if (m_retryTimeLeft > 0f)
        {
            m_retryTimeLeft = RETRY_TIMEOUT;
        }
    }

    // Rewinds the recorded play to the save point (within MaxReplayTime), then RetryRewindFinished; the sequence takes fails
    // again once the rewind is over (ReplayOK).
    public void LaunchRetry()
    {
        m_retryTimeLeft = 0f;
        ReplayOn = true;
        SCEvents.Notify(SCEvents.SCEventTypes.LaunchRetry);
        if (TimeScaleHelper.Instance != null)
        {
            TimeScaleHelper.Instance.EnableTimeInstantly();
        }
        float multiplier = MaxReplayTime > 0f ? Mathf.Max(1f, m_recordedTime / MaxReplayTime) : 0f;
        Play(false, multiplier);
        SequenceMNG.Instance.ReplayOK();
    }

    // The retry is not taken: the window closes (ReplayTimeOut) and the failed sequence ends.
    public void CancelRetry()
    {
        if (!ReplayOn || Playing)
        {
            return;
        }
        ReplayOn = false;
        m_retryTimeLeft = 0f;
        SCEvents.Notify(SCEvents.SCEventTypes.ReplayTimeOut);
        SequenceMNG.Instance.EndSequence();
    }

    private void Play(bool forward, float timeMultiplier)
    {
        Playing = true;
        m_playingObjects = 0;
        if (m_enabled && timeMultiplier > 0f)
        {
            OnPlayAllCallback?.Invoke(forward, timeMultiplier);
        }
        if (m_playingObjects == 0)
        {
            PlaybackFinished(forward);
        }
    }

    public void OnPlayBackStarted()
    {
        m_playingObjects++;
    }

    public void OnPlaybackFinished(GameObject recorded, bool forward)
    {
        if (recorded.GetComponent<Rigidbody>() != null)
        {
            recorded.GetComponent<Rigidbody>().isKinematic = false;
            recorded.GetComponent<Collider>().enabled = true;
        }
        m_playingObjects--;
        if (m_playingObjects == 0 && Playing)
        {
            PlaybackFinished(forward);
        }
    }

    private void PlaybackFinished(bool forward)
    {
        OnStopPlaybackCallback?.Invoke();
        if (forward)
        {
            Playing = false;
            SCEvents.Notify(SCEvents.SCEventTypes.GoalReplayFinished);
            return;
        }
        OnRestoreStateAllCallback?.Invoke();
        Playing = false;
        ReplayOn = false;
        SCEvents.Notify(SCEvents.SCEventTypes.RetryRewindFinished);
    }
}
