/*
 * Reports the agent's IHaveTheBall property as Success or Failure, and fails when no agent is
 * attached.
 */
namespace Telvano.SS.AI
{
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Do I have the ball?")]
    public class IHaveTheBall : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if( !m_agent )
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;

            return m_agent.IHaveTheBall ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }   
}
