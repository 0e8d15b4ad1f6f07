
/*
 * Succeeds while the agent's Wall flag is set, and fails otherwise. StartWall runs only while
 * WallInProgress is false, so repeated ticks do not restart the wall.
 */
namespace Telvano.SS.AI
{
	[BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
	[BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks if player is in a defense wall.")]
	public class CheckWall : SSConditional
	{
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if (m_agent.Wall)
            {
                if (!m_agent.WallInProgress)
                {
                    m_agent.StartWall();
                }
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
            }
            else
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            }
        }
    }
}
