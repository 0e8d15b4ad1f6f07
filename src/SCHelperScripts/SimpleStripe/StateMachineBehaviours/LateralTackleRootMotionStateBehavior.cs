/*
 * Turns on root motion for this tackle state only when the agent is not in minigame mode, and
 * turns it off on exit in every case.
 */
using UnityEngine;


public class LateralTackleRootMotionStateBehavior : StateMachineBehaviour {

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        if (animator.gameObject.GetComponent<Telvano.SS.AI.Agent>().IsInMinigameMode == false)
        {
            animator.applyRootMotion = true;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        
        animator.applyRootMotion = false;
    }

}
