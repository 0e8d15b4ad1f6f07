/*
 * Succeeds at once when the agent holds an action point that has not been executed: either
 * CurrentActionPoint or ActionPointAtControlStart, as long as it differs from
 * LastExecutedActionPoint. Otherwise it fails, and it never returns Running.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using Telvano.Debugging;

namespace Telvano.SS.AI
{
    /// <summary>
    /// Checks if the agent has an active action point
    /// </summary>
    [TaskCategory("Telvano")]
    [TaskDescription("Checks if the agent has an active action point")]
    public class ThereIsActionPoint : SSConditional
    {
        #region PUBLIC METHODS
        public override TaskStatus OnUpdate()
        {
            if (!m_agent)
            {
                return TaskStatus.Failure;
            }

            // && binds tighter than ||, so the two points are checked against the executed one
            // separately.
            if (m_agent.CurrentActionPoint && m_agent.CurrentActionPoint != m_agent.LastExecutedActionPoint
                    || m_agent.ActionPointAtControlStart && m_agent.ActionPointAtControlStart != m_agent.LastExecutedActionPoint)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
        #endregion
    }
}
