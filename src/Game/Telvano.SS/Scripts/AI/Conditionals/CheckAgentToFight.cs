/*
 * Succeeds once the agent has an AgentToFight assigned, and otherwise reports Running, so the tree
 * keeps re-checking this node on later ticks.
 */
namespace Telvano.SS.AI
{
    using UnityEngine;

    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks if the fight minigame has started.")]
    public class CheckAgentToFight : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if (m_agent.AgentToFight != null)
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
            }

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
        }
    }
}
