/*
 * Behavior tree task that has the agent execute its current control point and succeeds; it fails
 * only when no agent is set.
 */
using BehaviorDesigner.Runtime.Tasks;
using Telvano.SS;
using Telvano.SS.AI;

namespace Telvano.SS.AI
{
    [TaskCategory("Telvano"), TaskDescription("Executes the Agent's current control point")]
    public class ExecuteControlPoint : SSAction
    {
        public override TaskStatus OnUpdate()
        {
            if(!m_agent) 
                return TaskStatus.Failure;

            m_agent.ExecuteControlPoint(m_agent.CurrentControlPoint);

            return TaskStatus.Success;
        }
    }
}
