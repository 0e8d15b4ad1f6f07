/*
 * Succeeds only when no other agent holds the ball and the ball controller is not done. The agent
 * must also have neither processed an interception nor hold the ball, and AIManager must name it
 * as the chasing attacker or chasing defender. Every other case fails.
 */
namespace Telvano.SS.AI
{
    using UnityEngine;
    using Ball;

    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks whether an interception is done by this agent or not")]
    public class CheckIntercept : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if( !m_agent )
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;

            // If AgentWithBall is this agent, this check passes and the IHaveTheBall test below
            // decides.
            if( AIManager.Instance.AgentWithBall != null &&
                AIManager.Instance.AgentWithBall != m_agent )
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            }

            if (BallController.Instance.IsDone)
            {
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            }

            if ( !m_agent.InterceptionProcessed && !m_agent.IHaveTheBall )
            {
                if( AIManager.Instance.ChasingAttacker == m_agent ||
                    AIManager.Instance.ChasingDefender == m_agent )
                {
                    return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
                }
            }

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
