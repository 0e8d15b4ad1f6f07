/*
 * Behavior tree task that keeps the agent shadowing the ball by mapping its field position into
 * the agent's movement zone each tick. It halts the agent once play is done or the ball is stolen,
 * keeps running while it can move, and fails otherwise.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace Telvano.SS.AI
{
    [TaskCategory("Telvano"), TaskDescription("Calculates the agent movement.")]
    public class FollowBallMovement : SSAction
    {
        private const float c_FIELD_WIDTH = 29f;
        private const float c_FIELD_LENGTH = 45f;

        public override TaskStatus OnUpdate()
        {
            if(!m_agent) 
                return TaskStatus.Failure;

            if(m_agent.CurrentAgentStatus != Agent.AgentStatus.CAN_MOVE)
                return TaskStatus.Failure;

            if(Ball.BallController.Instance.IsDone || Ball.BallController.Instance.BallStoleByDefender)
            {
                m_agent.SetSpeed(0);
            }
            else
            {
                float speed;
                Vector3 ballworldposition = Ball.BallController.Instance.CurrentBallPosition();
                // The ball's x in -29..29 and z in -45..45 are remapped into the agent's
                // MovementZone bounds.
                float x = RMath.Remap(ballworldposition.x, -c_FIELD_WIDTH, c_FIELD_WIDTH, m_agent.MovementZone.MinX, m_agent.MovementZone.MaxX);
                float z = RMath.Remap(ballworldposition.z, -c_FIELD_LENGTH, c_FIELD_LENGTH, m_agent.MovementZone.MinZ, m_agent.MovementZone.MaxZ);
                if (Ball.BallController.Instance.Ball.MovementMode == Ball.BallMovementMode.Animation)
                {
                    speed = 3;
                }

                else
                {
                    speed = m_agent.MaxSpeed;
                }

                Vector3 target = new Vector3(x, 0, z);

                // The step is the distance to the target capped at the speed, so the agent slows
                // near it; for example, 2 units away at speed 3 gives 2.
                float distance = Mathf.Clamp(Vector3.Distance(m_agent.transform.position, target), 0, speed);

                m_agent.Move(target, Ball.BallController.Instance.Ball.transform, distance, false, true);

            }

            return TaskStatus.Running;
        }
    }
}
