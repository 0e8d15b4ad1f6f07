/*
 * When the enclosing state machine is exited, the agent on the animator's object, if there is one,
 * is told that the special shoot finished.
 */
using UnityEngine;

public class SpecialShootStateBehavior : StateMachineBehaviour {

    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash, UnityEngine.Animations.AnimatorControllerPlayable controller) {
        var agent = animator.GetComponent<Telvano.SS.AI.Agent>();
        if (agent)
        {
            agent.AgentAnimOnSpecialShootFinished();
        }
    }
}
