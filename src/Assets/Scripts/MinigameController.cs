/*
 * Runs a timed two-sided fight minigame between an attacker and a defender agent, and keeps static
 * per-sequence settings for the fight and goalkeeper minigames. A subclass of BaseMinigameFight
 * sets the agents in Init and calls StartMiniGame. That call records both agents' positions in
 * MinigameConfig the first time in a sequence and restores them on later calls. It may also mark a
 * replay save point, then after a real-time delay starts both tap coroutines around a shared value
 * of 0.5. StopMiniGame stops recording, IK and both coroutines, then raises OnGameFinished.
 */
using UnityEngine;
using Telvano.SS;
using Telvano.SS.AI;
using System.Collections;

/// <summary>
/// Subclasses supply Init, the two tap coroutines, FinishMinigame and OnValueChanged; the base
/// class owns the shared start and stop sequence.
/// </summary>
public abstract class BaseMinigameFight : MonoBehaviour
{
    public delegate void OnEvent();
    public delegate void OnEventFloat(float value);

    /// <summary>
    /// Becomes true as soon as StartMiniGame runs, before the delay ends, so it is already true
    /// while the tap coroutines have not started yet.
    /// </summary>
    public bool MinigameStarted { get { return m_gameStarted; } }

    protected Agent m_attackerAgent, m_defenderAgent;

    protected AgentIK m_attackerAgentIK, m_defenderAgentIK;

    protected float m_attackerStat, m_defenderStat;
    protected bool m_gameStarted;

    protected Coroutine m_attackerCoroutine, m_defenderCoroutine;

    /// <summary>
    /// Reset to 0.5 at every start; subclasses move it and report each change through
    /// OnCurrentValueChanged.
    /// </summary>
    protected float m_currentValue;

    public OnEvent OnGameStarted;
    public OnEvent OnGameFinished;

    public OnEventFloat OnCurrentValueChanged;

    protected System.Action m_onMinigameFailHit;
    protected System.Action m_onMinigameFailSteal;
    protected System.Action m_onMinigameSuccess;

    public abstract void Init(Agent attackerAgent, Agent defenderAgent, MinigameController minigameController);

    protected abstract IEnumerator AttackerTaps();
    protected abstract IEnumerator DefenderTaps();

    protected abstract void FinishMinigame();

    protected abstract void OnValueChanged(float value);

    public void Start()
    {
        // Attaches the subclass handler to the public delegate, so the invoke in StartWithDelay
        // reaches it along with any outside listeners; a subclass overriding OnDestroy must call
        // the base to detach it.
        OnCurrentValueChanged += OnValueChanged;
    }

    public virtual void OnDestroy()
    {
        OnCurrentValueChanged -= OnValueChanged;
    }

    /// <summary>
    /// Both agent fields must be set before this call, since their transforms are read or written
    /// straight away.
    /// </summary>
    protected void StartMiniGame(float delay = 0.33f)
    {
        //Guarda el estado del juego
        if (MinigameConfig.GetConfig() == null)
        {
            // ClearConfig unsubscribes itself when the sequence ends, so each stored config is
            // paired with exactly one subscription and the next sequence starts from null again.
            MinigameConfig.SetFightConfig(m_attackerAgent.transform.position, m_defenderAgent.transform.position);
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceEnd, MinigameConfig.ClearConfig);
        }
        else
        {
            FightMinigameConfig config = MinigameConfig.GetConfig();
            // A config already stored means this fight ran earlier in the same sequence, so both
            // agents are moved back to the saved spots.
            m_attackerAgent.transform.position = config.AttackerAgentPos;
            m_defenderAgent.transform.position = config.DefenderAgentPos;
        }
        //Punto de salvado de la repetici√≥n
        if(!ReplayMNG.Instance.CurrentlyRecording)
        {
            // Reached only when no recording is running, so a save point is marked once and not
            // again while recording continues.
            Debug.LogError("Punto de salvado por minijuego.");
            ReplayMNG.Instance.OnSaveStatePointReached(ReplayMNG.ReplayMode.NO_ACTIONPOINT);
            ReplayMNG.Instance.StartRecordingAll();
        }

        m_gameStarted = true;
        StartCoroutine(StartWithDelay(delay));
    }

    protected IEnumerator StartWithDelay(float delay)
    {
        // Real time, so a slowed or paused time scale does not stretch the start delay.
        yield return new WaitForSecondsRealtime(delay);

        m_currentValue = .5f;

        m_attackerCoroutine = StartCoroutine(AttackerTaps());
        m_defenderCoroutine = StartCoroutine(DefenderTaps());

        // The value event fires before OnGameStarted, so listeners see the starting 0.5 first.
        OnCurrentValueChanged?.Invoke(m_currentValue);

        OnGameStarted?.Invoke();
    }

    /// <summary>
    /// The null checks let this run before the delay has elapsed, when the tap coroutines do not
    /// exist yet.
    /// </summary>
    public virtual void StopMiniGame()
    {
        m_gameStarted = false;
        ReplayMNG.Instance.StopRecordingAll();
        if (m_attackerAgentIK != null)
            m_attackerAgentIK.StopArmsIK();
        if (m_defenderAgentIK != null)
            m_defenderAgentIK.StopArmsIK();
        if (m_attackerCoroutine != null)
            StopCoroutine(m_attackerCoroutine);
        if (m_defenderCoroutine != null)
            StopCoroutine(m_defenderCoroutine);

        m_attackerAgent.IsInMinigameMode = false;
        m_attackerAgent.LockRotation = false;
        m_defenderAgent.LockRotation = false;

        OnGameFinished?.Invoke();
    }
}

/// <summary>
/// Static fields live across all minigame instances; a null fight config means nothing is stored
/// for the current sequence.
/// </summary>
public static class MinigameConfig
{
    private static FightMinigameConfig s_fightConfig;
    private static GoalkeeperMinigameConfig s_goalkeeperMinigameConfig;
    public static bool FightMinigameNeedsTutorial = false;

    public static void SetFightConfig(Vector3 attackerPos, Vector3 defenderPos)
    {
        s_fightConfig = new FightMinigameConfig();
        s_fightConfig.AttackerAgentPos = attackerPos;
        s_fightConfig.DefenderAgentPos = defenderPos;
    }

    public static FightMinigameConfig GetConfig()
    {
        return s_fightConfig;
    }

    public static void ClearConfig()
    {
        s_fightConfig = null;
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceEnd, ClearConfig);
    }

    public static void SetGoalkeeperMinigameConfig(ActionPoint ap, Agent agent, PorteroIA goalkeeper, 
        Camera camera, bool isTutorial)
    {
        // Each call replaces the whole previous goalkeeper config; nothing here clears it.
        s_goalkeeperMinigameConfig = new GoalkeeperMinigameConfig();
        s_goalkeeperMinigameConfig.MinigameActionPoint = ap;
        s_goalkeeperMinigameConfig.MinigameAgent = agent;
        s_goalkeeperMinigameConfig.MinigameGoalkeeper = goalkeeper;
        s_goalkeeperMinigameConfig.MinigameCamera = camera;
        s_goalkeeperMinigameConfig.IsTutorial = isTutorial;
    }

    public static GoalkeeperMinigameConfig GetGoalkeeperMinigameConfig()
    {
        return s_goalkeeperMinigameConfig;
    }
}

public class FightMinigameConfig
{
    public Vector3 AttackerAgentPos;
    public Vector3 DefenderAgentPos;
}

public class GoalkeeperMinigameConfig
{
    public ActionPoint MinigameActionPoint;
    public Agent MinigameAgent;
    public PorteroIA MinigameGoalkeeper;
    public Camera MinigameCamera;
    public bool IsTutorial;
}
