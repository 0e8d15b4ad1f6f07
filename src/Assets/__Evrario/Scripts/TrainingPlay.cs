/*
 * Tracks one training shot and reports its outcome to registered callbacks. A ball launch event
 * resets the result and starts a real-time timeout. Goal, ring, target, out, offside and
 * goalkeeper-catch handlers set flags in the shared SCSequenceResult and route through
 * OnResultChanged. That method cancels the timeout and invokes the callbacks after half a second,
 * reading the result only when the delay ends. Several handlers call StopAllCoroutines, which also
 * cancels a report still waiting, so a later outcome can replace an earlier one.
 */
using UnityEngine;
using Telvano.Debugging;
using System.Collections;
using Telvano.TimeManagement;
using Telvano.SS.Ball;
using Telvano.SS.AI;
using System;
using Telvano.SS.CameraSystem;
using Telvano.SoccerCORE;

public class TrainingPlay : MonoBehaviour
{
    private const string TAG = "TRAINING";

    static TrainingPlay instance;
    /// <summary>
    /// Awake assigns the instance; the getter searches the scene only if it is read before that.
    /// </summary>
    public static TrainingPlay Instance { get { if (instance == null) instance = (TrainingPlay)FindObjectOfType(typeof(TrainingPlay)); return instance; } }

    private float TIMEOUT_TIME = 3f;
    
    private bool m_target, m_ring;
    private int m_score;

    private bool sw;

    public int Score
    {
        get { return m_score; }
        set { m_score = value; }
    }

    private Coroutine m_timeOutCoroutine;

    private SoccerCore.SequenceCallBack m_onTrainingFinishedCallback;
    private SoccerCore.SCSequenceResult m_sequenceResult;

    #region MONO_BEHAVIOUR

    void Awake()
    {
        // Overwrites the field's initial 3, so the launch timeout waits 2 seconds of real time.
        TIMEOUT_TIME = 2f;
        instance = this;
    }

    private void Start()
    {
        if (SoccerCore.IsTraining)
        {
            // Remembers that the event subscriptions were made, so OnDestroy unsubscribes only in
            // that case.
            sw = true;
            SCEvents.Subscribe(SCEvents.SCEventTypes.TrainingBallLaunch, OnLaunchBall);
            SCEvents.Subscribe(SCEvents.SCEventTypes.AttackAgentBallCatch, OnAttackAgentCatch);
            SCEvents.Subscribe(SCEvents.SCEventTypes.Offside, Offside);
            SCEvents.Subscribe(SCEvents.SCEventTypes.GoalkeeperCatch, OnGoalkeeperCatch);
        }
    }

    void OnDestroy()
    {
        if (sw)
        {
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.TrainingBallLaunch, OnLaunchBall);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.AttackAgentBallCatch, OnAttackAgentCatch);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.Offside, Offside);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.GoalkeeperCatch, OnGoalkeeperCatch);
        }
    }

    #endregion

    #region PRIVATE

    private void OnAttackAgentCatch()
    {
        // Catch while ball launch timeOut coroutine
        if (AIManager.Instance.AgentWithBall.IsAttacker && m_timeOutCoroutine != null)
            StopCoroutine(m_timeOutCoroutine);
    }

    private void OnGoalkeeperCatch()
    {
        // ResetResult does not clear this flag, so it stays set until the next launch builds a new
        // result.
        m_sequenceResult.goalkeeperCatch = true;
        if (m_timeOutCoroutine != null)
            StopCoroutine(m_timeOutCoroutine);

        Debugger.Log(TAG, "Training GoalkeeperCatch");

        // Waits two seconds before reporting, the same delay offside uses.
        StartCoroutine(OffsideCoroutine());
    }

    /// <summary>
    /// Para una comprovaci√≥n del time out, solo en prevenci√≥n. Se ejecuta cada vez que se lanza el bal√≥n.
    /// </summary>
    private void OnLaunchBall()
    {
        m_timeOutCoroutine = null;
        ResetResult();

        // Cancels any report still waiting from the previous shot, so it cannot reach the
        // callbacks after this launch.
        StopAllCoroutines();

        m_sequenceResult = new SoccerCore.SCSequenceResult();

        m_timeOutCoroutine = StartCoroutine(TimeOut());
    }

    private void Offside()
    {
        // Clears earlier flags, so an offside report carries outOfField plus any goalkeeper catch.
        ResetResult();

        m_sequenceResult.outOfField = true;

        if (m_timeOutCoroutine != null)
            StopCoroutine(m_timeOutCoroutine);

        Debugger.Log(TAG, "Training Offside");

        StartCoroutine(OffsideCoroutine());
    }

    private IEnumerator OffsideCoroutine()
    {
        yield return new WaitForSecondsRealtime(2);
        OnResultChanged();
    }

    #endregion

    #region PUBLIC

    public void OnTarget()
    {
        // Stopping every coroutine also drops an earlier report still waiting. Flags are not
        // reset, so they add up: a ring hit followed by a goal within half a second sends one
        // report with both ring and goal set.
        StopAllCoroutines();
        m_sequenceResult.trainingTargetHit = m_target = true;
        OnResultChanged();
        SCEvents.Notify(SCEvents.SCEventTypes.TargetHit);
        SCEvents.Notify(SCEvents.SCEventTypes.TargetHitSound);
    }

    public void OnRing()
    {
        m_sequenceResult.trainingRingHit = m_ring = true;

        StopAllCoroutines();

        OnResultChanged();
    }

    public void OnGoal()
    {
        Debugger.Log(TAG, "Training OnGoal");
        m_sequenceResult.playerGoal = true;
        
        StopAllCoroutines();

        OnResultChanged();
        SCEvents.Notify(SCEvents.SCEventTypes.TrainingBallGoal);
    }

    public void OnOut()
    {
        ResetResult();

        StopAllCoroutines();

        m_sequenceResult.outOfField = true;

        Debugger.Log(TAG, "Training OnOut");


        OnResultChanged();
        SCEvents.Notify(SCEvents.SCEventTypes.TrainingBallOut);

    }

    private IEnumerator TimeOut()
    {
        yield return new WaitForSecondsRealtime(TIMEOUT_TIME);
        Debugger.Log(TAG, "TimeOUT?");
        // The timeout only reports if the ball is still moving, out, or held by the goalkeeper
        // after the wait; otherwise nothing is sent.
        if (!BallController.Instance.IsDone ||
            BallController.Instance.Ball.MovementMode == BallMovementMode.Out ||
            BallController.Instance.Ball.MovementMode == BallMovementMode.GoalKeeper)
        {

            Debugger.Log(TAG, "TimeOUT");
            // A goalkeeper-held ball keeps its mode; any other ball is forced out.
            if (BallController.Instance.Ball.MovementMode != BallMovementMode.GoalKeeper)
                BallController.Instance.Ball.MovementMode = BallMovementMode.Out;
            m_sequenceResult.trainingTimeOut = true;
            OnResultChanged();
        }
    }

    /// <summary>
    /// Llamado cada vez que hay alg√∫n resultado del training notificando finalizado
    /// </summary>
    private void OnResultChanged()
    {
        //sometimes it´s called before m_timeOutCoroutine, so the result count twice and the camera returns to cutscene with the ball moving.
        if (m_timeOutCoroutine != null)
            StopCoroutine(m_timeOutCoroutine);
            
        // OnResultChanged leaves the timeout field set, so later null checks still pass and stop
        // an already stopped coroutine.
        StartCoroutine(onResultChanged());
        
    }

    private IEnumerator onResultChanged()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        // The result is read only after the delay, so flags set in the meantime are included in
        // the report.
        if (m_onTrainingFinishedCallback != null)
        {
            m_onTrainingFinishedCallback(m_sequenceResult);
        }
    }

    public void StopTimeOutCheck()
    {
        if(m_timeOutCoroutine != null)
            Instance.StopCoroutine(Instance.m_timeOutCoroutine);
    }

    public void ExecuteOnResultChanged()
    {
        OnResultChanged();
    }

    public void ResetResult()
    {
        m_sequenceResult.playerGoal = m_sequenceResult.outOfField = m_sequenceResult.trainingRingHit = m_sequenceResult.trainingTargetHit = m_sequenceResult.trainingTimeOut = false;
    }

    public void AddTrainingResultCallback(SoccerCore.SequenceCallBack callback)
    {
        // Delegates combine, so adding the same callback twice makes it run twice for each result.
        m_onTrainingFinishedCallback += callback;
    }

    public void RemoveTrainingResultCallback(SoccerCore.SequenceCallBack callback)
    {
        m_onTrainingFinishedCallback -= callback;
    }

    /// <summary>
    /// Iniciamos el entrenamiento, provocando la escena de cutscene, cambios en la UI y start del tiempo normal de juego.
    /// </summary>
    public void LaunchTraining(SoccerCore.SequenceCallBack callback)
    {
        // The callback stays registered after the training ends; RemoveTrainingResultCallback
        // detaches it.
        if (callback != null)
            m_onTrainingFinishedCallback += callback;

        TimeScaleHelper.Instance.EnableTimeInstantly();

        //Cambiamos la camara a la de tipo training
        SSCamera.Instance.TrainingMode();

        //Notificamos la activaci√≥n del modo training
        SCEvents.Notify(SCEvents.SCEventTypes.TrainingLaunched);
    }
    #endregion
}
