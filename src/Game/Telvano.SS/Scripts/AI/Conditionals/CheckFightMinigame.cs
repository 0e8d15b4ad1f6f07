/*
 * Succeeds only for defenders (Defensa) whose IsInMinigameMode is set; every other agent fails,
 * including attackers in minigame mode.
 */
namespace Telvano.SS.AI
{
    using UnityEngine;

    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks if there is running a fight minigame.")]
    public class CheckFightMinigame : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if (m_agent.AgentType == SCTypes.AgentType.Defensa && m_agent.IsInMinigameMode)
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
            }

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
