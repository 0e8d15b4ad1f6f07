/*
 * On leaving the tackle state, the agent is told that the tackle finished.
 */
using UnityEngine;

public class TackleStateBehavior : StateMachineBehaviour {

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        animator.GetComponent<Telvano.SS.AI.Agent>().OnTackleFinished();
    }

}
