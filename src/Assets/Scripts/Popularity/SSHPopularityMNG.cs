/*
 * Holds the player's popularity state in a singleton: range, bonus and reward tables, current and
 * maximum popularity fetched through PlayfabManager, and a local countdown to the next collection.
 * FetchPopularityData loads ranges and then bonuses before calling UpdateReward, which refreshes
 * popularity and then the collect time. FetchCollectTime restarts a one-second countdown coroutine
 * that raises OnRewardAvailable at zero, and that event calls UpdateReward again, so the cycle
 * repeats. The range lookups treat Ranges as ascending by MinPopularityRange and need the tables
 * already loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debugger = Telvano.Debugging.Debugger;

using PopularityRange = SSHProgressDataModels.SSHPopularityRange;

public class SSHPopularityMNG : Singleton<SSHPopularityMNG>
{
    public delegate void OnEvent();
    public delegate void OnFloatEvent(float param);
    public delegate void OnPopularityEvent(SSHProgressDataModels.SSHPopularityInitialInfo param);
    public OnEvent OnUpdateRewardFinished;
    public OnEvent OnPopularityUpdated;
    public OnFloatEvent OnRemainingTimeUpdated;
    public OnPopularityEvent OnPopularityPenalty;
    public System.Action OnRewardAvailable;
    public System.Action OnConsumedMediaActions;

    /// <summary>
    /// Whole seconds until the next collection. It is set from the server in FetchCollectTime,
    /// decremented by DailyCycleCoroutine and reduced by time spent paused.
    /// </summary>
    public int PopularityCollectRemainingSeconds;

    SSHProgressDataModels.SSHPopularityRangesBonus PopularityRangesBonus;
    SSHProgressDataModels.SSHPopularityRanges PopularityRanges;
    SSHProgressDataModels.SSHPopularityRangesRewards PopularityRewards;

    /// <summary>
    /// Truncated to int from the server value; MaxPopularityReached feeds GetMaxRangeIndex instead.
    /// </summary>
    public int CurrentPopularity;
    public float MaxPopularityReached;

    public SSHProgressDataModels.SSHCurrentPopularity CurrentPopularityReward;
    /// <summary>
    /// Handle to the running countdown, so FetchCollectTime can stop it before starting another; it
    /// is cleared when the countdown ends.
    /// </summary>
    Coroutine m_cycleCoroutineRef;

    public bool EnableDebugLog;
    public void CollectReward(System.Action<SSHProgressDataModels.SSHCurrentPopularity> onSuccess, System.Action onError)
    {
        PlayfabManager.Instance.CollectPopularityCurrency(onSuccess, onError);
    }

    void Awake()
    {        
        // Reaching zero on the countdown calls UpdateReward, which renews the collect time and the
        // countdown.
        OnRewardAvailable += OnRewardAvailableFunction;
    }

    void OnDestroy()
    {
        OnRewardAvailable -= OnRewardAvailableFunction;
    }

    public void FetchPopularityData(System.Action onFinished)
    {
        // Each step runs only from the previous one's success callback, and the failure callbacks
        // are empty, so onFinished never runs if ranges or bonuses fail. Rewards load
        // independently.
        GetPopularityRanges(() => GetPopularityRangesBonus(() => UpdateReward(onFinished)));//won't update if the GetPopularity functions fail
        GetPopularityRewards(() => { });//not critical for update
    }

    public void GetCurrentPopularityCycleReward(System.Action<SSHProgressDataModels.SSHCurrentPopularity> onSuccess, System.Action onError)
    {
        PlayfabManager.Instance.GetCurrentPopularityCycleReward(onSuccess, onError);
    }

    public void GetNextPopularityCycleReward(System.Action<SSHProgressDataModels.SSHNextPopularity> onSuccess, System.Action onError)
    {
        PlayfabManager.Instance.GetNextPopularityCycleInfo(onSuccess, onError);
    }

    public void UpdateReward(System.Action onFinished)
    {
        // Reset before the request, so a result without CurrentPopularityReward leaves a fresh
        // object instead of the previous reward.
        CurrentPopularityReward = new SSHProgressDataModels.SSHCurrentPopularity();

        PlayfabManager.Instance.UpdateReward(
            result => {
                if (result.CurrentPopularityReward != null)
                {
                    CurrentPopularityReward = result.CurrentPopularityReward;
                }
                if(result.CyclesWithoutPlaying >= 1)
                {
                    //ha sido penalizado en la popularidad
                    //Si la reward actual ya esta disponible hay que hacer un sync para que llegue con esta info, ya que el cobro de penalizacion se realiza despues del 
                    //call updateReward
                    FetchCurrentPopularity(() =>
                    {
                        // FetchCollectTime runs twice in sequence and only the second call invokes
                        // onFinished. OnPopularityPenalty fires right after the first request is
                        // sent, not after it returns.
                        FetchCollectTime(() => FetchCollectTime(onFinished));
                        if (OnPopularityPenalty != null)
                            OnPopularityPenalty(result);
                    }, true);
                }
                else
                {
                    FetchCurrentPopularity(() => FetchCollectTime(onFinished), true);
                }
            },
            () =>
            {
                Telvano.Debugging.Debugger.LogError("PLAYFAB", "Error en OnGameEnter");
                //No se notificara la popularidad en este caso ya que puede que no tengamos internet y esto haria que se ejecutara el popup de loguear y no es lo que queremos
            }
        );
    }

    public void ConsumeMediaActions()
    {
        PlayfabManager.Instance.ConsumePopularityItems(
            () => {
                Debugger.Log("PLAYFAB", "ConsumeMediaActions CORRECTO.");
                if (OnConsumedMediaActions != null)
                    OnConsumedMediaActions();
            },
            () => Debugger.LogError("PLAYFAB", "Error en ConsumeMediaActions")
        );
    }

    void FetchCollectTime(System.Action onFinished)
    {
        PlayfabManager.Instance.GetNextCollectTime(
            (SSHProgressDataModels.SSHNextPopularityCollectTime time) =>
            {
                // Fractional seconds are truncated, so 59.9 becomes 59. Any earlier countdown is
                // stopped, so only one coroutine decrements the counter.
                PopularityCollectRemainingSeconds = (int)time.RemainingCollectTimeInSeconds;
                if (m_cycleCoroutineRef != null)
                    StopCoroutine(m_cycleCoroutineRef);
                m_cycleCoroutineRef = StartCoroutine(DailyCycleCoroutine());
                onFinished();
            },
            () => Debugger.LogError("PLAYFAB", "Error en GetNextCollectTime")
        );
    }

    public void FetchCurrentPopularity(System.Action onSuccess = null, bool notify = true)
    {
        PlayfabManager.Instance.GetCurrentPopularityValue(
        (SSHProgressDataModels.SSHPopularity result) =>
        {
            CurrentPopularity = (int)result.CurrentPopularityValue;                   // popularidad actual
            MaxPopularityReached = result.MaxPopularityReached;                       // popularidad maxima en el ranking
            if (onSuccess != null)
                onSuccess();
            // onSuccess runs before OnPopularityUpdated, so chained requests such as
            // FetchCollectTime start before listeners are notified.
            if(notify && OnPopularityUpdated != null)
                OnPopularityUpdated();
        },
            () => { }
        //No se notificara la popularidad en este caso ya que puede que no tengamos internet y esto haria que se ejecutara el popup de loguear y no es lo que queremos        
        );
    }

    IEnumerator DailyCycleCoroutine()
    {
        while (true)
        {
            // The decrement comes before the check and the first wait. Starting from 3, the
            // coroutine reports 2, then 1 a second later, then reaches 0 and fires
            // OnRewardAvailable about 2 s after starting. A start value of 1 or less fires at
            // once.
            PopularityCollectRemainingSeconds--;
            if (EnableDebugLog)
                Debug.Log("PopularityCollectRemainingSeconds -> " + PopularityCollectRemainingSeconds);
            if (PopularityCollectRemainingSeconds <= 0)
            {
                // Cleared before firing, because the handler leads to UpdateReward and
                // FetchCollectTime, which start a new coroutine and store its handle here.
                m_cycleCoroutineRef = null;
                if (OnRewardAvailable != null)
                    OnRewardAvailable();
                yield break;
            }
            if (OnRemainingTimeUpdated != null)
                OnRemainingTimeUpdated(PopularityCollectRemainingSeconds);
            yield return new WaitForSecondsRealtime(1f);
        }
    }

    /** OnApplicationPause - Ajustamos el tiempo para la recompensa -> realtimeSinceStartup es independiente del timescale */
    float m_pausedTime;
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Pausing at 100.0 s and resuming at 145.7 s subtracts 45 whole seconds, clamped at 0.
            // The running coroutine keeps decrementing from the reduced value.
            m_pausedTime = Time.realtimeSinceStartup;
        }
        else if (m_pausedTime > 0)
        {
            PopularityCollectRemainingSeconds -= (int)(Time.realtimeSinceStartup - m_pausedTime);
            if (PopularityCollectRemainingSeconds < 0)
                PopularityCollectRemainingSeconds = 0;
            // Set to -1 so a resume without a recorded pause subtracts nothing; the initial 0 is
            // skipped by the same > 0 check.
            m_pausedTime = -1;
        }
    }

    public void GetPopularityRangesBonus(System.Action onSuccess)
    {
        PlayfabManager.Instance.GetPopularityRangesBonus(stats => {
            PopularityRangesBonus = stats;
            onSuccess();
        }, () => { });
    }

    public void GetPopularityRanges(System.Action onSuccess)
    {
        PlayfabManager.Instance.GetPopularityRanges(earnings => {
            PopularityRanges = earnings;
            onSuccess();
        }, () => { });
    }

    public void GetPopularityRewards(System.Action onSuccess)
    {
        PlayfabManager.Instance.GetPopularityRangesRewards(rewards => {
            PopularityRewards = rewards;
            onSuccess();
        }, () => { });
    }

    public SSHProgressDataModels.SSHPopularityRangeBonus GetCurrentRangeBonus()
    {
        // BonusList is indexed alongside Ranges and takes the first range whose minimum exceeds
        // popularity. With minima 0, 100 and 500 and popularity 150, this returns BonusList[2].
        // Above every minimum, it returns the last bonus.
        for (int i = 0; i < PopularityRanges.Ranges.Count; ++i)
        {
            if (CurrentPopularity < PopularityRanges.Ranges[i].MinPopularityRange)
            {
                return PopularityRangesBonus.BonusList[i];
            }
        }
        return PopularityRangesBonus.BonusList[PopularityRangesBonus.BonusList.Count - 1];
    }

    public SSHProgressDataModels.SSHPopularityRange GetCurrentRange()
    {
        // Compares against the next range's minimum, so it returns the range whose span holds the
        // popularity. With minima 0, 100 and 500, a popularity of 150 gives Ranges[1] and 600
        // gives the last range.
        for (int i = 0; i < PopularityRanges.Ranges.Count - 1; ++i)
        {
            if (CurrentPopularity < PopularityRanges.Ranges[i + 1].MinPopularityRange)
            {
                return PopularityRanges.Ranges[i];
            }
        }
        return PopularityRanges.Ranges[PopularityRanges.Ranges.Count - 1];
    }

    public PopularityRange[] GetCurrentAndNextRanges()
    {
        // Returns the current and next ranges; in the top range the next entry is null. With
        // minima 0, 100 and 500, a popularity of 150 gives Ranges[1] and Ranges[2].
        for (int i = 0; i < PopularityRanges.Ranges.Count; ++i)
        {
            if (CurrentPopularity < PopularityRanges.Ranges[i].MinPopularityRange)
            {
                return new PopularityRange[]
                {
                    PopularityRanges.Ranges[i - 1],
                    PopularityRanges.Ranges[i],
                };
            }
        }
        return new PopularityRange[]
        {
            PopularityRanges.Ranges[PopularityRanges.Ranges.Count - 1],
            null,
        };
    }
    /// <summary>
    /// Same lookup as above, but for any popularity value passed in instead of CurrentPopularity.
    /// </summary>
    public PopularityRange[] GetCurrentAndNextRanges(int popularity)
    {
        for (int i = 0; i < PopularityRanges.Ranges.Count; ++i)
        {
            if (popularity < PopularityRanges.Ranges[i].MinPopularityRange)
            {
                return new PopularityRange[]
                {
                    PopularityRanges.Ranges[i - 1],
                    PopularityRanges.Ranges[i],
                };
            }
        }
        return new PopularityRange[]
        {
            PopularityRanges.Ranges[PopularityRanges.Ranges.Count - 1],
            null,
        };
    }

    /// <summary>
    /// Index of the range holding the popularity: with minima 0, 100 and 500, a popularity of 150
    /// gives 1 and 600 gives 2.
    /// </summary>
    public int GetCurrentRangeIndex()
    {
        for (int i = 0; i < PopularityRanges.Ranges.Count; ++i)
        {
            if (CurrentPopularity < PopularityRanges.Ranges[i].MinPopularityRange)
            {
                return i - 1;
            }
        }
        return PopularityRanges.Ranges.Count - 1;
    }
    public int GetCurrentRangeIndex(int popularity)
    {
        for (int i = 0; i < PopularityRanges.Ranges.Count; ++i)
        {
            if (popularity < PopularityRanges.Ranges[i].MinPopularityRange)
            {
                return i - 1;
            }
        }
        return PopularityRanges.Ranges.Count - 1;
    }

    /// <summary>
    /// Same index lookup, but using MaxPopularityReached instead of CurrentPopularity.
    /// </summary>
    public int GetMaxRangeIndex()
    {
        for (int i = 0; i < PopularityRanges.Ranges.Count; ++i)
        {
            if (MaxPopularityReached < PopularityRanges.Ranges[i].MinPopularityRange)
            {
                return i - 1;
            }
        }
        return PopularityRanges.Ranges.Count - 1;
    }

    public bool IsInMaxRange()
    {
        return GetCurrentRangeIndex() == PopularityRanges.Ranges.Count - 1;
    }

    public SSHProgressDataModels.SSHPopularityRangesBonus GetPopularityRangesBonus() { return PopularityRangesBonus; }
    public SSHProgressDataModels.SSHPopularityRanges GetRanges() { return PopularityRanges; }
    public SSHProgressDataModels.SSHPopularityRangesRewards GetRangesRewards() { return PopularityRewards; }

    public bool IsRewardPending()
    {
        if (PopularityRewards == null || PopularityRewards.ClaimedRewards == null)
            return false;
        // Pending when the claimed count differs from twice the max range index. A max index of 2
        // expects 4 claimed entries, so 3 means pending. It returns false while the rewards table
        // or its claimed list is not loaded.
        return PopularityRewards.ClaimedRewards.Count != GetMaxRangeIndex() * 2;
    }

    void OnRewardAvailableFunction()
    {
        // Empty completion callback; the refresh is run for its effects on popularity, collect
        // time and the new countdown.
        UpdateReward(() => { });
    }
}
