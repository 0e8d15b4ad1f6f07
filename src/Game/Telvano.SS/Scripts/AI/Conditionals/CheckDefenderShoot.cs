/*
 * Only attackers (Atacante) can pass. They pass when AIManager's TheChosenOne is a defender that
 * is controlling or shooting, or when SequenceBreak is set. Agents of any other type always fail.
 */
namespace Telvano.SS.AI
{
    [BehaviorDesigner.Runtime.Tasks.TaskCategory("Telvano")]
    [BehaviorDesigner.Runtime.Tasks.TaskDescription("Checks if the agent has to mark another player.")]
    public class CheckDefenderShoot : SSConditional
    {
        public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            if ( m_agent.AgentType == SCTypes.AgentType.Atacante)
            {
                // SequenceBreak alone is enough to pass; the null check on TheChosenOne guards
                // only the first alternative.
                if( (AIManager.Instance.TheChosenOne != null && AIManager.Instance.TheChosenOne.AgentType == SCTypes.AgentType.Defensa &&
                    (AIManager.Instance.TheChosenOne.CurrentAgentStatus == Agent.AgentStatus.CONTROLLING || 
                    AIManager.Instance.TheChosenOne.CurrentAgentStatus == Agent.AgentStatus.SHOOTING)) ||
                    AIManager.Instance.SequenceBreak)
                {
                    return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
                }
            }

            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
        }
    }   
}
