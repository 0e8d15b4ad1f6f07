/*
 * Behavior tree task that succeeds at once when an agent is set and fails without one; it changes
 * nothing else.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Telvano.SS.AI
{
    [TaskCategory("Telvano"), TaskDescription("Player not in a defense  wall anymore.")]
    public class EndWall : SSAction
    {
        public override TaskStatus OnUpdate()
        {
            if(!m_agent) 
                return TaskStatus.Failure;

            return TaskStatus.Success;
        }
    }
}
