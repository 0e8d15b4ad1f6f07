/*
 * Succeeds when the current ball holder is an attacker (Atacante) standing inside this agent's
 * MovementZone. As a side effect, it switches the agent's IK on when it succeeds and off when the
 * holder fails that test.
 */
namespace Telvano.SS.AI
{
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks whether an agent with a ball is inside MY zone.")]
    public class IsEnemyWithBallInsideMyZone : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            // This early return leaves IK untouched, so with no ball holder the IK state stays as
            // the last tick left it.
            if (!m_agent || !AIManager.Instance.AgentWithBall)
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;

            if (AIManager.Instance.AgentWithBall.AgentType == SCTypes.AgentType.Atacante && m_agent.MovementZone.IsPointInZone(AIManager.Instance.AgentWithBall.transform.position))
            {
                m_agent.EnableIK(true);
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
            }
            else
            {
                m_agent.EnableIK(false);
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
            }
        }
    }
}
