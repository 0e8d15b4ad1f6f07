/*
 * Runs a timed tap contest during a fight: the attacker's left clicks lower a shared tap count,
 * while the defender coroutine raises it at an interval set by the agents' stats. A countdown
 * sized by the distance to the control point's action decides when the contest ends. Init sets the
 * countdown, stats and callbacks, subscribes FinishMinigame to ExecuteActionPoint and starts the
 * game; on a first run it also enters a tutorial that calls Slomo(0, 0), stops the camera and
 * zeroes the replay limit until OnFirstTap and the success callback undo this. AttackerTaps
 * reports the remaining time each frame and turns on arm IK once the agents are close; when
 * OnValueChanged sees that time reach zero, a positive count fails with a steal and any other
 * count succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Telvano.SS.AI;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using Telvano.Debugging;
using Telvano.TimeManagement;

public class MinigameFightTapCount : BaseMinigameFight
{
    /// <summary>
    /// Speed used with the action distance in Init to size the countdown.
    /// </summary>
    const float UNITS_PER_SECOND = 6.0f;

    // Number of taps added
    int MIN_TAPS_PER_SECOND = 2;
    /// <summary>
    /// Defender tap-rate range; ConfigureDifficulty turns it into intervals of 1/2 = 0.5 s and 1/7
    /// ≈ 0.143 s.
    /// </summary>
    int MAX_TAPS_PER_SECOND = 7;

    // Attacker taps (player or AI) 
    public OnEvent OnAttackerTap;

    // Defender taps (player or opponent)
    public OnEvent OnDefenderTap;

    // Tutorial event called when minigame starts on a match that is not a replay
    public OnEvent OnMinigameStartedTutorial;

    // Tutorial event called when minigame ends on a match that is not a replay
    public OnEvent OnEndFightMinigameTutorial;

    // Determines the minigame mode
    public bool LeftMode;
    /// <summary>
    /// Set by Init when FirstTimeExecuted is true and cleared by the success callback; OnFirstTap
    /// acts only while it is set.
    /// </summary>
    public bool TutorialMode;

    public bool FirstTimeExecuted;

    /// <summary>
    /// Net count: each defender tap adds one and each attacker click removes one, so the count can
    /// go negative, and the GUI shows it as it stands.
    /// </summary>
    public int NumTaps
    {
        get { return m_currentNumTaps; }
    }

    // Instance

    static public MinigameFightTapCount Instance { get; private set; }

    // Private variables

    bool m_firstTap = false;

    int m_currentNumTaps = 0;
    int m_goalNumTaps = 0;

    float m_minigameDistance = 0.0f;
    float m_minigameTime = 0.0f;

    /// <summary>
    /// Scaled seconds between defender taps, set by ConfigureDifficulty.
    /// </summary>
    float m_defenderTapTime;

    /// <summary>
    /// Lets AttackerTaps call EnableMinigameIK only once per game; Init resets it.
    /// </summary>
    bool m_ikEnabled = false;

    private void Awake()
    {
        // The most recently awakened instance takes the slot; OnDestroy sets it back to null.
        Instance = this;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public override void Init(Agent attackerAgent, Agent defenderAgent, MinigameController minigameController)
    {
        var attackerStatsSheet = attackerAgent.GetComponent<AgentStats>();
        var defenderStatsSheet = defenderAgent.GetComponent<AgentStats>();

        defenderAgent.AgentToFight = attackerAgent;

        attackerAgent.IsInMinigameMode = true;
        defenderAgent.IsInMinigameMode = true;

        attackerAgent.LockRotation = true;
        defenderAgent.LockRotation = true;

        m_ikEnabled = false;

        float attackerStat = 0.0f;
        float defenderStat = 0.0f;

        // TMP PARAMS
        m_minigameDistance = Vector3.Distance(minigameController.GetComponent<ControlPoint>().Action.transform.position, minigameController.transform.position);
        // Example: an action 12 units away gives (12 / 6) × 0.7 = 1.4 s of play.
        m_minigameTime = (m_minigameDistance / UNITS_PER_SECOND) * 0.7f;

        if (minigameController.MinigameTestingMode)
        {
            attackerStat = minigameController.AttackerStat;
            defenderStat = minigameController.DefenderStat;
        }
        else
        {
            // Note: Speed stat can take values bigger than 100...
            attackerStat = attackerStatsSheet.Speed;
            defenderStat = defenderStatsSheet.Speed;
        }

        // The first callback runs when time runs out with a positive count and reports
        // OnFightMinigameFailed(false). The second reports success to both agents and, in tutorial
        // mode, ends the tutorial and restores the saved replay limit.
        SetMinigameConfiguration(attackerAgent, defenderAgent, attackerStat, defenderStat,
        () =>
        {
            Debug.LogError("MINIGAME FAIL STEAL.");
            attackerAgent.OnFightMinigameFailed(false);
            defenderAgent.OnFightMinigameFailed(false);
        },
        () =>
        {
            Debug.LogError("MINIGAME SUCCESS.");
            attackerAgent.OnFightMinigameSuccess();
            defenderAgent.OnFightMinigameSuccess();

            if (TutorialMode)
            {
                TutorialMode = false;
                SCEvents.Notify(SCEvents.SCEventTypes.FightMinigameTutorialEnd);

                // Restore normal time
                ReplayMNG.Instance.MaxReplayTime = ReplayMNG.Instance.SavedMaxReplayTime;
            }
        });

        // Subscribed on every Init call; FinishMinigame removes it.
        SCEvents.Subscribe(SCEvents.SCEventTypes.ExecuteActionPoint, FinishMinigame, false);
        StartMiniGame(0.33f);

        SCEvents.Notify(SCEvents.SCEventTypes.FightMinigameStarted);

        // On a first run the count is reset and play is held: Slomo(0, 0), the camera is marked
        // uninitialized, and the replay limit is stored and set to 0.
        if (FirstTimeExecuted)
        {
            TutorialMode = true;

            m_firstTap = true;
            m_currentNumTaps = 0;

            SCEvents.Notify(SCEvents.SCEventTypes.FightMinigameTutorialStart);

            TimeScaleHelper.Instance.Slomo(0f, 0f);
            
            // Pausa simulación
            SSCamera.Instance.Initialized = false;

            // Pausa replay
            if (!Mathf.Approximately(ReplayMNG.Instance.MaxReplayTime, 0f))
            {
                // The saved limit is overwritten only when the current limit is non-zero, so a
                // limit that is already zero keeps the earlier saved value for the later restore.
                ReplayMNG.Instance.SavedMaxReplayTime = ReplayMNG.Instance.MaxReplayTime;
                ReplayMNG.Instance.MaxReplayTime = 0f;
            }
        }
    }

    private void SetMinigameConfiguration(Agent attackerAgent, Agent defenderAgent, float attackerStat, float defenderStat, System.Action onFail, System.Action onSuccess)
	{
        m_attackerAgent = attackerAgent;
        m_defenderAgent = defenderAgent;

        m_attackerStat = attackerStat;
        m_defenderStat = defenderStat;

        m_onMinigameFailSteal = onFail;
        m_onMinigameSuccess = onSuccess;

        m_attackerAgentIK = attackerAgent.GetComponent<AgentIK>();
        m_defenderAgentIK = defenderAgent.GetComponent<AgentIK>();

        ConfigureDifficulty(m_attackerStat, m_defenderStat);
    }

    private void ConfigureDifficulty(float attackerStat, float defenderStat)
	{
        float _differenceFactor = attackerStat - defenderStat;

        // Remap receives the raw Speed difference with an input range of -1 to 1 and outputs
        // between 0.5 s and about 0.143 s, so the -1 end gives the slowest defender and the +1 end
        // the fastest.
        m_defenderTapTime = Telvano.RMath.Remap(_differenceFactor, -1f, 1f, 1f / MIN_TAPS_PER_SECOND, 1f / MAX_TAPS_PER_SECOND);
    }

    protected override IEnumerator AttackerTaps()
    {
        float _lastTime = Time.time;

        // The loop runs only while OnAttackerTap has a subscriber (the GUI binds OnFirstTap to
        // it); without one, the countdown is never updated or reported.
        while (m_gameStarted && OnAttackerTap != null)
        {
            // The countdown uses differences in scaled Time.time, so it runs only as fast as game
            // time.
            m_minigameTime -= (Time.time - _lastTime);
            _lastTime = Time.time;

            if (Input.GetMouseButtonDown(0))
            {
                m_currentNumTaps--;
                OnAttackerTap();
            }

            if (OnCurrentValueChanged != null)
            {
                OnCurrentValueChanged(m_minigameTime);
            }

            // IK stays untouched until the agents are within 1.5 units of each other, then it is
            // switched on once.
            if(m_ikEnabled == false && Vector3.Distance(m_attackerAgent.transform.position, m_defenderAgent.transform.position) < 1.5f)
			{
                EnableMinigameIK();
			}

            yield return null;
        }
    }

    private void EnableMinigameIK()
	{
        m_ikEnabled = true;

        m_attackerAgent.EnableIK(true);
        m_defenderAgent.EnableIK(true);

        // With the attacker on the left, the defender's mirror mode is set and the attacker's
        // right elbow, its right hand and the defender's left hand are bound as in the standard
        // fight; the right-side case clears mirror mode and uses the opposite arms.
        if (m_attackerAgent.transform.position.x < m_defenderAgent.transform.position.x)
        {
            m_defenderAgent.MinigameMirrorMode = true;

            m_attackerAgentIK.UseRightElbowIK(m_defenderAgent.transform.Find("Player:Bip001/Player:Bip001_Pelvis/Player:Bip001_Spine/Player:Bip001_Spine1/Player:Bip001_Spine2"));
            m_attackerAgentIK.UseRightHandIK(m_attackerAgent.transform);
            m_defenderAgentIK.UseLeftHandIK(m_attackerAgent.transform.Find("Player:Bip001/Player:Bip001_Pelvis/Player:Bip001_Spine/Player:Bip001_Spine1/Player:Bip001_Spine2"));
        }
        else
        {
            // Equal x leaves IK enabled with no arm targets and mirror mode unchanged.
            if (m_attackerAgent.transform.position.x > m_defenderAgent.transform.position.x)
            {
                m_defenderAgent.MinigameMirrorMode = false;

                m_defenderAgentIK.UseRightHandIK(m_attackerAgent.transform.Find("Player:Bip001/Player:Bip001_Pelvis/Player:Bip001_Spine/Player:Bip001_Spine1/Player:Bip001_Spine2"));
                m_attackerAgentIK.UseLeftHandIK(m_attackerAgent.transform);
                m_attackerAgentIK.UseLeftElbowIK(m_defenderAgent.transform.Find("Player:Bip001/Player:Bip001_Pelvis/Player:Bip001_Spine/Player:Bip001_Spine1/Player:Bip001_Spine2"));
            }
        }
    }

    private void DisableMinigameIK()
	{
        // Arm targets are stopped before IK itself is switched off.
        m_attackerAgentIK.StopArmsIK();
        m_defenderAgentIK.StopArmsIK();

        m_attackerAgent.EnableIK(false);
        m_defenderAgent.EnableIK(false);
    }

    protected override IEnumerator DefenderTaps()
    {
        // The wait comes before each tap, so the first defender tap lands one interval after the
        // start.
        while (m_gameStarted && OnDefenderTap != null)
        {
            // Scaled WaitForSeconds, so this interval follows Time.timeScale, unlike the real-time
            // wait in the standard fight.
            yield return new WaitForSeconds(m_defenderTapTime);

            m_currentNumTaps++;
            OnDefenderTap();
        }
    }

    protected override void FinishMinigame()
    {
        Debugger.Log("TMP", "FinishMinigame", null);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.ExecuteActionPoint, FinishMinigame);
        DisableMinigameIK();
        StopMiniGame();

        Destroy(this.gameObject);
    }

    protected override void OnValueChanged(float value)
    {
        // The value is the remaining time. At or below zero, a positive count (defender ahead) is
        // a steal, and zero or a negative count is a success; for example, 5 defender taps against
        // 3 clicks leaves 2, which is a steal. Both paths finish and destroy the minigame.
        if (value <= 0)
        {
            if (m_currentNumTaps > 0)
            {
                m_onMinigameFailSteal();
                FinishMinigame();
            }
            else
            {
                m_onMinigameSuccess();
                FinishMinigame();
            }
        }
    }

    public void OnFirstTap()
    {
        // Runs on every attacker tap through the GUI subscription but acts only on the first tap
        // of a tutorial run: it restarts time with Slomo(1, 0.1), re-enables the camera and times
        // the camera's approach to the action point.
        if (TutorialMode && m_firstTap)
        {
            m_firstTap = false;

            TimeScaleHelper.Instance.Slomo(1f, 0.1f);
            SSCamera.Instance.Initialized = true;

            var _attacker = AIManager.Instance.AgentWithBall;
            var _cp = AIManager.Instance.AgentWithBall.LastExecutedControlPoint;

            // Hacemos el cálculo teniendo en cuenta el punto más cercano...
            float _dist = Vector3.Distance(_attacker.transform.position, _attacker.SavedNextPoint.ClosestPointOnBounds);

            // Distance to the nearest point of the saved next point's bounds divided by the
            // carrier's MaxSpeed; for example, 6 units at a speed of 4 gives 1.5 s.
            float _timeToAction = (_dist / _attacker.MaxSpeed);

            SSCamera.Instance.ConfigureActionPoint(_cp, AIManager.Instance.AgentWithBall, _cp.Action, _timeToAction);

            SCEvents.Notify(SCEvents.SCEventTypes.FightMinigameFirstTap);
        }
    }
}
