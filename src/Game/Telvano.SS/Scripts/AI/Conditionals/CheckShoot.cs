/*
 * Passes the agent's Shooting flag through as Success or Failure, and fails when no agent is
 * attached.
 */
namespace Telvano.SS.AI
{
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks whether the agent can shoot or not.")]
    public class CheckShoot : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            // Unity's overloaded bool also treats a destroyed agent component as missing.
            if( !m_agent )
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;

            if (m_agent.Shooting)
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
            }
            else
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            }
        }
    } 
}
