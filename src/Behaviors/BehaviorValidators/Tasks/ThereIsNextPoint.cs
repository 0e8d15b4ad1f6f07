/*
 * When the agent has a DesmarkPoint, orders a move to it at MaxSpeed and succeeds in the same
 * tick; with no such point, or no agent, it fails. It never returns Running, so the move is issued
 * each time the task is evaluated.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using Telvano.Debugging;

namespace Telvano.SS.AI
{
    /// <summary>
    /// Checks is there is a next point to go.
    /// </summary>
    [TaskCategory("Telvano")]
    [TaskDescription("Checks is there is a next point to go.")]
    public class ThereIsNextPoint : SSConditional
    {
        #region PUBLIC METHODS
        public override TaskStatus OnUpdate()
        {
            if (!m_agent)
            {
                return TaskStatus.Failure;
            }

            if (m_agent.DesmarkPoint != null)
            {
                m_agent.Move(m_agent.DesmarkPoint.Value, m_agent.DesmarkPoint.Value, m_agent.MaxSpeed, false, false);
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
        #endregion
    }
}
