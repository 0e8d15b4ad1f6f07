/*
 * Behavior tree task that makes the agent execute an action point; it fails when no agent or no
 * point is available.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Telvano.SS.AI
{
    [TaskCategory("Telvano"), TaskDescription("Executes the Agent's current action point")]
    public class ExecuteActionPoint : SSAction
    {
        public override TaskStatus OnUpdate()
        {
            if(!m_agent) 
                return TaskStatus.Failure;

            if(m_agent.CurrentActionPoint)
            {
                m_agent.ExecuteActionPoint(m_agent.CurrentActionPoint);
            }
            else if(m_agent.ActionPointAtControlStart)
            {
                m_agent.ExecuteActionPoint(m_agent.ActionPointAtControlStart);
            }
            else
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
