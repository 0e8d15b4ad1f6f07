using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using Telvano.Debugging;

namespace Telvano.SS.AI
{
    /// <summary>
    /// Checks if the agent has reached its target.
    /// </summary>
    [TaskCategory("Telvano")]
    [TaskDescription("Checks if the agent has reached its target.")]
    public class TargetReached : SSConditional
    {
        #region PUBLIC METHODS
        /// <summary>
        /// Chequeamos si nos encontramos cerca de nuestra posición target.
        /// Si es así, cancelamos ir a por el path.
        /// </summary>
        /// <returns></returns>
        public override TaskStatus OnUpdate()
        {
            // Without an Agent the task fails instead of waiting.
            if (!m_agent)
            {
                return TaskStatus.Failure;
            }

            // Once an agent exists this never fails; it keeps running until CheckTargetReached is
            // true.
            if (m_agent.CheckTargetReached())
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
        #endregion
    }
}
