/*
 * Succeeds for agents of type Defensa and fails for every other type; no other state is consulted.
 */
namespace Telvano.SS.AI
{
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks if the agent is a defender.")]
    public class IsDefender : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            return m_agent.AgentType == SCTypes.AgentType.Defensa ? BehaviorDesigner.Runtime.Tasks.TaskStatus.Success : BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }
}
