using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Telvano.SS.AI
{
    [TaskCategory("Telvano"), TaskDescription("Fight minigame")]
    public class FightPlayer : SSAction
    {
        private bool m_onTheLeft = false;

        private Vector3 m_defenderTargetPos;
        
        /// <summary>
        /// Picks the side of the opponent nearest to this agent and approaches that point once.
        /// Equal x counts as the right side.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            // Check from which side the defender is coming
            m_onTheLeft = transform.position.x < m_agent.AgentToFight.transform.position.x;

            if(m_onTheLeft)
            {
                // Opponent will be targeted from the left side
                m_defenderTargetPos = m_agent.AgentToFight.TargetPosition - m_agent.AgentToFight.transform.right;
            }
            else
            {
                // Opponent will be targeted from the right side
                m_defenderTargetPos = m_agent.AgentToFight.TargetPosition + m_agent.AgentToFight.transform.right;
            }

            // Move towards the opponent a little faster
            m_agent.Move(m_defenderTargetPos, Ball.BallController.Instance.Ball.transform, m_agent.MinigameSpeed, true, false);
        }

        /// <summary>
        /// Never finishes by itself; the tree must abort this task to end the fight approach.
        /// </summary>
        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Running;
        }
    }
}
