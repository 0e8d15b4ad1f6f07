/*
 * When the celebration animator state is exited, restores the agent's collider and non-kinematic
 * physics, restarts the "Move" animation and the CAN_MOVE status, and sets the goal scorer's
 * return flag if this agent last had the ball.
 */
using UnityEngine;

public class CelebrationStateBehaviour : StateMachineBehaviour {
    
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        Telvano.SS.AI.Agent agent = animator.gameObject.GetComponent<Telvano.SS.AI.Agent>();
        agent.GetComponent<Collider>().enabled = true;
        agent.RigidBody.isKinematic = false;
        animator.Play("Move");
        agent.SetAgentState(Telvano.SS.AI.Agent.AgentStatus.CAN_MOVE);
        agent.Move(Vector3.zero, Vector3.zero, 3.0f, true, false);
        // The agent's mass becomes half of the configured maximum agent mass.
        agent.RigidBody.mass = SCPublicParams.Instance.AGENT_MAX_MASS / 2.0f;
        
        if (agent == Telvano.SS.AI.AIManager.Instance.LastAgentWithBall) {
            Telvano.SS.AI.Celebrate.GoalerGoingBack = true;
        }

    }

}
