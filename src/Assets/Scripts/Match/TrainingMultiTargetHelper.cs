using Telvano.SoccerCORE;
using UnityEngine;

// Runs a training level as a series of shots: each target hit scores a point, the drill is reloaded after every shot,
// and after the last one the training ends in victory (a point or more) or failure.
public class TrainingMultiTargetHelper : MonoBehaviour
{
    public static TrainingMultiTargetHelper Instance { get; private set; }

    public int Shots = 3;

    int m_shotsTaken;

    void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
        m_shotsTaken = 0;
        TrainingPlay.Instance.Score = 0;
        SCEvents.Subscribe(SCEvents.SCEventTypes.TargetHit, OnTargetHit);
        TrainingPlay.Instance.AddTrainingResultCallback(OnShotResult);
    }

    public void UnsubscribeEvents()
    {
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.TargetHit, OnTargetHit);
        if (TrainingPlay.Instance != null)
            TrainingPlay.Instance.RemoveTrainingResultCallback(OnShotResult);
    }

    void OnDestroy()
    {
        UnsubscribeEvents();
    }

    void OnTargetHit()
    {
        TrainingPlay.Instance.Score++;
    }

    void OnShotResult(SoccerCore.SCSequenceResult result)
    {
        m_shotsTaken++;
        if (m_shotsTaken < Shots)
        {
            SoccerCore.RelaunchCurrentSequence();
            return;
        }
        UnsubscribeEvents();
        SCEvents.Notify(TrainingPlay.Instance.Score > 0 ? SCEvents.SCEventTypes.TrainingVictory : SCEvents.SCEventTypes.TrainingFail);
    }
}
