/*
 * Succeeds when a defender has an AgentToMark, is not the chosen one, and does not hold the ball,
 * while the marked agent stands inside this defender's MovementZone.
 */
using Telvano.SS.Ball;

namespace Telvano.SS.AI
{
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks if the agent has to mark another player.")]
    public class CheckMarkPlayer : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            // AgentToMark is null-checked before its transform is read, relying on &&
            // short-circuiting.
            if( m_agent.AgentType == SCTypes.AgentType.Defensa &&
                m_agent.AgentToMark != null &&
                !m_agent.AmITheChosenOne() &&
                !m_agent.IHaveTheBall &&
                m_agent.MovementZone.IsPointInZone(m_agent.AgentToMark.transform.position))
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
            }

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }   
}
