/*
 * The agent's WallInProgress flag stays set while the animator is inside the wall sub-state
 * machine; leaving it clears the flag and returns the agent to CAN_MOVE.
 */
using UnityEngine;

public class WallStateBehavior : StateMachineBehaviour {

    override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
	
		animator.GetComponent<Telvano.SS.AI.Agent>().WallInProgress = true;
		
	}
	

    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
		
		var agent = animator.GetComponent<Telvano.SS.AI.Agent>();
		agent.WallInProgress = false;
		agent.SetAgentState(Telvano.SS.AI.Agent.AgentStatus.CAN_MOVE);
	}
}
