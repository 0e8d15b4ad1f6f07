/*
 * While this state plays, the agent is marked as changing direction and moved by animation root
 * motion; on exit it goes back to CAN_MOVE with root motion off.
 */
using UnityEngine;


public class ChangeDirectionStateBehavior : StateMachineBehaviour {

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        var agent = animator.GetComponent<Telvano.SS.AI.Agent>();

        agent.SetAgentState(Telvano.SS.AI.Agent.AgentStatus.CHANGING_DIRECTION);

        animator.applyRootMotion = true;

    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        var agent = animator.GetComponent<Telvano.SS.AI.Agent>();

        agent.SetAgentState(Telvano.SS.AI.Agent.AgentStatus.CAN_MOVE);

        animator.applyRootMotion = false;

    }

}
