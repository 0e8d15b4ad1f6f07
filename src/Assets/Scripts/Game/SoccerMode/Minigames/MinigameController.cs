/*
 * Sets up one of two minigames and starts it on demand. Start loads the prefab for the selected
 * Minigame from Resources. ExecuteMinigame then creates an instance and wires it up. For
 * Goalkeeper it initialises the instance's MinigameGoalkeeper with the agent and its current
 * action point. For FightRun it adds, at runtime, a fight component chosen by FightVictoryType and
 * a matching GUI component, with Defender as the opponent. ExecuteMinigame must run after Start,
 * or the prefab field is still null.
 */
using Telvano;
using Telvano.SS.AI;
using UnityEngine;
using UnityEngine.UI;

public class MinigameController : MonoBehaviour
{
    public enum MinigameType
    {
        None,
        Goalkeeper,
        FightRun
    }

    public enum MinigameFightType
    {
        Standard,
        TapCount
    }

    public const float SLOWMO_TIMESCALE_INIT_TARGET = 0.5f;
    public const float SLOWMO_TIMESCALE_END_TARGET = 1f;
    public const float SLOWMO_END_LERPDURATION = 1f;

    public MinigameType Minigame;
    GameObject MinigameGoalkeeperPrefab;
    
    public MinigameFightType FightVictoryType;
    GameObject MinigameFightPrefab;

    public GameObject Defender;
    public bool MinigameTestingMode;
    public bool TapCounterMode;

    public float AttackerStat;
    public float DefenderStat;
    public float MinLimit;
    public float MaxLimit;

    public Agent AttackerAgent { get; set; }

    /// <summary>
    /// Only the prefab for the current Minigame is loaded, and None loads nothing. If Minigame
    /// changes after Start, the other prefab field stays unloaded.
    /// </summary>
    void Start()
    {
        switch (Minigame)
        {
            case MinigameType.Goalkeeper:
                MinigameGoalkeeperPrefab = Resources.Load<GameObject>("MinigameGoalkeeper");
                break;
            case MinigameType.FightRun:
                MinigameFightPrefab = Resources.Load<GameObject>("MinigameFight");
                break;
        }
    }

    /// <summary>
    /// For None nothing happens. For FightRun, Defender must be set and carry an Agent component.
    /// </summary>
    public void ExecuteMinigame(Agent agent)
    {

        switch (Minigame)
        {
            case MinigameType.Goalkeeper:
                
                GameObject instance = Instantiate(MinigameGoalkeeperPrefab);
                instance.GetComponent<MinigameGoalkeeper>().Init(agent, agent.CurrentActionPoint);
                
                break;
            case MinigameType.FightRun:

                GameObject instanceFight = Instantiate(MinigameFightPrefab);
                // Both branches need a child named FightMinigameGUI on the fight prefab. Without
                // it, Find returns null and reading gameObject throws.
                switch (FightVictoryType)
                {
                    case MinigameFightType.Standard:
                        var fightStandard = instanceFight.AddComponent<MinigameFightStandard>();
                        fightStandard.Init(agent, Defender.GetComponent<Agent>(), this);
                        var minigameGUI = instanceFight.transform.Find("FightMinigameGUI").gameObject.AddComponent<SCCoreFightMiniGameStandardGUI>();
                        minigameGUI.Init();
                        break;
                    case MinigameFightType.TapCount:
                        instanceFight.AddComponent<MinigameFightTapCount>().Init(agent, Defender.GetComponent<Agent>(), this);
                        instanceFight.transform.Find("FightMinigameGUI").gameObject.AddComponent<SCCoreFightMiniGameTapCountGUI>().Init();
                        break;
                }
                break;
        }
    }
}
