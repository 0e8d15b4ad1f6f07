/*
 * Action for an agent standing in a defensive wall. Until WallShooting is set, it keeps facing the
 * ball and reports Running; once the flag is set, it calls WallJump and succeeds.
 */
using Telvano.SS.Ball;

namespace Telvano.SS.AI
{
	[BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
	[BehaviorDesigner.Runtime.Tasks.TaskDescription("Player in a defense  wall.")]
	public class Wall : SSAction
	{
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if (!m_agent)
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;

            if (!m_agent.WallShooting)
            {
                // The look position is set again every tick, so it follows the ball as it moves.
                m_agent.SetForcedLookAtPosition(BallController.Instance.Ball.transform.position);
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
            }
            else
            {
                m_agent.WallJump();
            }

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;

        }
    }
}
