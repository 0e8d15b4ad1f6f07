/*
 * Maps the agent's own GoalScored flag straight to Success or Failure, so each agent's tree reacts
 * to the goal only once that agent's flag is set.
 */
namespace Telvano.SS.AI
{
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks if a goal has been scored.")]
    public class CheckGoalScored : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if (m_agent.GoalScored)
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
