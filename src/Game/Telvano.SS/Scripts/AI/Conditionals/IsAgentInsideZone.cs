/*
 * Succeeds when the agent's own position lies inside its MovementZone, as judged by IsPointInZone,
 * and fails otherwise or when no agent is attached.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Telvano.SS.AI
{
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks whether the agent is inside its movement zone.")]
    public class IsAgentInsideZone : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if( !m_agent )
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;

            // Uses the current transform position each tick, so the result flips as soon as the
            // agent crosses the zone edge.
            if( m_agent.MovementZone.IsPointInZone(m_agent.transform.position) )
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
            }

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
