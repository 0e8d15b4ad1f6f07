/*
 * Succeeds at once when CurrentControlPoint is set and differs from LastExecutedControlPoint, and
 * fails otherwise, so an executed control point stops matching until either value changes. It
 * never returns Running.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using Telvano.Debugging;

namespace Telvano.SS.AI
{
    /// <summary>
    /// Checks if the agent has an active control point
    /// </summary>
    [TaskCategory("Telvano")]
    [TaskDescription("Checks if the agent has an active control point")]
    public class ThereIsControlPoint : SSConditional
    {
        #region PUBLIC METHODS
        public override TaskStatus OnUpdate()
        {
            if (!m_agent)
            {
                return TaskStatus.Failure;
            }

            if (m_agent.CurrentControlPoint != null && m_agent.CurrentControlPoint != m_agent.LastExecutedControlPoint)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
        #endregion
    }
}
