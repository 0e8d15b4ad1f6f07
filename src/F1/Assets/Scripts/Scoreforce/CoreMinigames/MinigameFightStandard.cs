/*
 * Runs a tug-of-war fight between two agents over a shared value from the base class. Each left
 * mouse click moves the value down by STEP, while the defender coroutine pushes it up by STEP on a
 * real-time timer whose interval comes from the two agents' stats. Init gathers stats and
 * thresholds, passes them to SetMinigameConfiguration (which also aims arm IK between the agents),
 * subscribes FinishMinigame to the ExecuteActionPoint event and starts the game. OnValueChanged
 * stops the game once the value leaves the band between the two thresholds, running the hit
 * callback below it and the steal callback above it.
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

public class MinigameFightStandard : BaseMinigameFight
{
    const float DEFENDER_MAX = 0.0f;
    const float ATTACKER_MAX = 1.0f;
    const float NEUTRAL_ZONE = 0.5f;

    /// <summary>
    /// Amount one attacker click or one defender tick moves the value; with the default 0.33 to
    /// 0.66 band, nine uninterrupted steps (0.36) carry the value from one threshold past the
    /// other.
    /// </summary>
    const float STEP = 0.04f;

    /// <summary>
    /// Output range for GetDifficulty, in real seconds between defender pushes, so a smaller value
    /// means a faster defender.
    /// </summary>
    const float MIN_DEFENDER_TAP_TIME = 0.1f;
    const float MAX_DEFENDER_TAP_TIME = 0.33f;

    /// <summary>
    /// Band edges checked by OnValueChanged: at or below the minimum the hit callback runs, at or
    /// above the maximum the steal callback runs.
    /// </summary>
    float m_minDefenderWinThreshold;
    float m_maxDefenderWinThreshold;

    /// <summary>
    /// Real-time seconds DefenderTaps waits between pushes, set by GetDifficulty during
    /// configuration.
    /// </summary>
    float m_difficultyDelay;

    /// <summary>
    /// Keeps Init from subscribing FinishMinigame again while an earlier subscription is still
    /// active.
    /// </summary>
    bool m_eventSubscribed = false;

    public override void Init(Agent attackerAgent, Agent defenderAgent, MinigameController minigameController)
    {
        Debugger.Log("COREMINIGAME", "Fight minigame initialized", null);

        var attackerStatsSheet = attackerAgent.GetComponent<AgentStats>();
        var defenderStatsSheet = defenderAgent.GetComponent<AgentStats>();

        attackerAgent.IsInMinigameMode = true;
        defenderAgent.IsInMinigameMode = true;

        attackerAgent.LockRotation = true;
        defenderAgent.LockRotation = true;

        // TMP PARAMS
        float attackerStat = 0.0f;
        float defenderStat = 0.0f;
        float minThreshold = 0.0f;
        float maxThreshold = 0.0f;

        // Testing mode takes stats and thresholds from the controller rather than from the agents'
        // stat sheets.
        if (minigameController.MinigameTestingMode)
        {
            attackerStat = minigameController.AttackerStat;
            defenderStat = minigameController.DefenderStat;
            minThreshold = minigameController.MinLimit;
            maxThreshold = minigameController.MaxLimit;
        }
        else
        {
            // Note: Speed stat can take values bigger than 100...
            attackerStat = attackerStatsSheet.Speed;
            defenderStat = defenderStatsSheet.Speed;
            // Outside testing the band is fixed at 0.33 to 0.66 whatever the stats are; the stats
            // only set the defender's push interval.
            minThreshold = MAX_DEFENDER_TAP_TIME;
            maxThreshold = 0.66f;
        }

        // The first callback runs when the value reaches the minimum and reports
        // OnFightMinigameFailed(true) to both agents; the second runs at the maximum and reports
        // false. Both stop the ball's animation mode first.
        SetMinigameConfiguration(attackerAgent, defenderAgent, attackerStat, defenderStat, minThreshold, maxThreshold,
        () =>
        {
            Debugger.Log("TMP", "MINIGAME FAIL HIT.", null);
            BallController.Instance.StopAnimationMode();
            attackerAgent.OnFightMinigameFailed(true);
            defenderAgent.OnFightMinigameFailed(true);
        },
        () =>
        {
            Debugger.Log("TMP", "MINIGAME FAIL STEAL.", null);
            BallController.Instance.StopAnimationMode();
            attackerAgent.OnFightMinigameFailed(false);
            defenderAgent.OnFightMinigameFailed(false);
        });

        if (!m_eventSubscribed)
        {
            m_eventSubscribed = true;
            SCEvents.Subscribe(SCEvents.SCEventTypes.ExecuteActionPoint, FinishMinigame, false);
        }

        StartMiniGame(MAX_DEFENDER_TAP_TIME);
    }

    protected void SetMinigameConfiguration(
        Agent attacker, Agent defender,
        float attackerStat, float defenderStat,
        float minDefenderThreshHold, float maxDefenderThreshold,
        System.Action onMinigameFailHit, System.Action onMinigameFailSteal)
    {
        m_attackerAgent = attacker;
        m_defenderAgent = defender;

        m_attackerStat = attackerStat;
        m_defenderStat = defenderStat;

        m_minDefenderWinThreshold = minDefenderThreshHold;
        m_maxDefenderWinThreshold = maxDefenderThreshold;

        m_onMinigameFailHit = onMinigameFailHit;
        m_onMinigameFailSteal = onMinigameFailSteal;

        // Difficulty stuff        
        m_difficultyDelay = GetDifficulty(attackerStat, defenderStat);
        
        m_attackerAgentIK = attacker.GetComponent<AgentIK>();
        m_defenderAgentIK = defender.GetComponent<AgentIK>();

        m_attackerAgent.EnableIK(true);
        m_defenderAgent.EnableIK(true);

        // When the attacker stands to the left, its right elbow is aimed at the defender's Spine2
        // bone and its right hand at its own root, and the defender's left hand grabs the
        // attacker's Spine2; the other branch mirrors this with the opposite arms.
        if (attacker.transform.position.x < defender.transform.position.x)
        {
            m_attackerAgentIK.UseRightElbowIK(defender.transform.Find("Player:Bip001/Player:Bip001_Pelvis/Player:Bip001_Spine/Player:Bip001_Spine1/Player:Bip001_Spine2"));
            m_attackerAgentIK.UseRightHandIK(m_attackerAgent.transform);
            m_defenderAgentIK.UseLeftHandIK(attacker.transform.Find("Player:Bip001/Player:Bip001_Pelvis/Player:Bip001_Spine/Player:Bip001_Spine1/Player:Bip001_Spine2"));
        }
        else
        {
            // When both agents share the same x, neither branch runs, so IK is enabled with no arm
            // targets set.
            if (attacker.transform.position.x > defender.transform.position.x)
            {
                m_defenderAgentIK.UseRightHandIK(attacker.transform.Find("Player:Bip001/Player:Bip001_Pelvis/Player:Bip001_Spine/Player:Bip001_Spine1/Player:Bip001_Spine2"));
                m_attackerAgentIK.UseLeftHandIK(m_attackerAgent.transform);
                m_attackerAgentIK.UseLeftElbowIK(defender.transform.Find("Player:Bip001/Player:Bip001_Pelvis/Player:Bip001_Spine/Player:Bip001_Spine1/Player:Bip001_Spine2"));
            }
        }
    }

    private float GetDifficulty(float attackerStat, float defenderStat)
    {
        // The raw Speed difference is passed to Remap with an input range of -1 to 1; Speed values
        // can differ by far more than 1, and the delay then depends on how Remap treats input
        // beyond that range.
        float _differenceFactor = attackerStat - defenderStat;
        return Telvano.RMath.Remap(_differenceFactor, -1f, 1f, MIN_DEFENDER_TAP_TIME, MAX_DEFENDER_TAP_TIME);
    }

    protected override void FinishMinigame()
    {
        Debugger.Log("TMP", "FinishMinigame", null);
        // Clearing the flag alongside the unsubscribe keeps it matching the real subscription
        // state.
        m_eventSubscribed = false;
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.ExecuteActionPoint, FinishMinigame);
        StopMiniGame();

        Destroy(this.gameObject);
    }

    protected override void OnValueChanged(float value)
    {
        // Each outcome stops the game before running its callback; any value strictly between the
        // thresholds changes nothing.
        if (value <= m_minDefenderWinThreshold)
        {
            StopMiniGame();
            m_onMinigameFailHit();
        }
        else if (value >= m_maxDefenderWinThreshold)
        {
            StopMiniGame();
            m_onMinigameFailSteal();
        }
    }

    protected override IEnumerator AttackerTaps()
    {
        while (m_gameStarted)
        {
            // Only a fresh press counts, so holding the button moves the value once.
            if (Input.GetMouseButtonDown(0))
            {
                m_currentValue -= STEP;

                // Clamped at 0; with the default 0.33 minimum, OnValueChanged ends the game well
                // before this is reached.
                if (m_currentValue < 0f)
                {
                    m_currentValue = 0f;
                }

                if (OnCurrentValueChanged != null)
                {
                    OnCurrentValueChanged(m_currentValue);
                }
            }

            // Yielding a plain value resumes the coroutine on the next frame, so input is polled
            // once per frame.
            yield return 1;
        }
    }

    protected override IEnumerator DefenderTaps()
    {
        while (m_gameStarted)
        {
            m_currentValue += STEP;

            if (m_currentValue > 1f)
            {
                m_currentValue = 1f;
            }

            if (OnCurrentValueChanged != null)
            {
                OnCurrentValueChanged(m_currentValue);
            }

            // WaitForSecondsRealtime ignores Time.timeScale, so slow motion does not slow the
            // defender.
            yield return new WaitForSecondsRealtime(m_difficultyDelay);
        }
    }
}
